using UnityEngine;
using TinyJSON;

/// <summary>
/// Members are implicitly numbered 0 to 3; reordering renumbers them.
/// </summary>
public enum CleanupStrategy {
	CLEANUP_BY_LAST_ACCESS,
	CLEANUP_BY_LAST_ADDED,
	CLEANUP_BY_REMAINING_TTL,
	CLEANUP_BY_ACCESS_COUNT
}

public interface Sealable {
	string SealData();
}
