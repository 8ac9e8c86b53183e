/*
 * Exposes a fixed version string and build date as static read-only fields.
 */
using System;

public static class CurrentBundleVersion
{
	public static readonly string Version = "1.0";
	public static readonly string BuildDate = "2019-05-27";
}
