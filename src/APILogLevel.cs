/*
 * Logging levels, where None is value zero and so the default.
 */
using UnityEngine;

public enum APILogLevel
{
	None,
	Verbose
}
