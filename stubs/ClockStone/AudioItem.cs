// Stand-in for ClockStone Audio Toolkit: AudioItem, one named sound of the controller. Holds no clips.
namespace ClockStone
{
    public class AudioItem
    {
        /// <summary>
        /// Index of the sub-item chosen last; -1 starts the pick sequence again.
        /// </summary>
        internal int _lastChosen = -1;
    }
}
