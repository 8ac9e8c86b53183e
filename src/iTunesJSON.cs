using System;

/// <summary>
/// The App Store lookup answer (itunes lookup by bundle id) as RateMe reads it with JsonUtility.
/// </summary>
public class iTunesJSON
{
    [Serializable]
    public class Rootobject
    {
        public Result[] results;
    }

    [Serializable]
    public class Result
    {
        public long trackId;
    }
}
