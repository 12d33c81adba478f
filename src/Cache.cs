/*
 * Keeps values by key with an expiry time and a cap on entry count, using
 * Toolkit.CurrentTimeSeconds as its clock. Writes purge all expired entries, evict one entry when
 * a new key would exceed the cap, and then store a fresh record. Reads go through ContainsKey,
 * which drops an expired entry on sight, and only a successful read updates the access time and
 * count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum CleanupStrategy {
	CLEANUP_BY_LAST_ACCESS,
	CLEANUP_BY_LAST_ADDED,
	CLEANUP_BY_REMAINING_TTL,
	CLEANUP_BY_ACCESS_COUNT
}

public interface Sealable {
	string SealData();
}

/// <summary>
/// Entries by string key: an entry older than ttl seconds is gone, and adding past maxItems first
/// drops the one entry that the strategy names.
/// </summary>
public class ManagedCache<T> {

	/// <summary>
	/// The timestamps use the same clock as Toolkit.CurrentTimeSeconds, and accessCount counts only
	/// indexer reads.
	/// </summary>
	private class CachedItem {
		public T value;
		public double added;
		public double lastAccess;
		public double expires;
		public int accessCount;
	}

	private readonly Dictionary<string, CachedItem> items = new Dictionary<string, CachedItem>();
	private readonly int maxItems;
	private readonly double ttl;
	private readonly CleanupStrategy strategy;

	public ManagedCache(int maxItems, double ttl, CleanupStrategy strategy) {
		this.maxItems = maxItems;
		this.ttl = ttl;
		this.strategy = strategy;
	}

	public T this[string key] {
		get {
			// An expired key reads as default(T), because ContainsKey has already removed it.
			if (!ContainsKey(key)) {
				return default(T);
			}
			var item = items[key];
			item.lastAccess = Toolkit.CurrentTimeSeconds();
			item.accessCount++;
			return item.value;
		}
		set {
			var now = Toolkit.CurrentTimeSeconds();
			// ToList copies the matches so the dictionary is not modified while it is being
			// enumerated.
			foreach (var expired in items.Where(pair => pair.Value.expires <= now).ToList()) {
				items.Remove(expired.Key);
			}
			// Overwriting a key that is already present never evicts, but it does reset that key's
			// access count and timestamps.
			if (!items.ContainsKey(key) && items.Count >= maxItems) {
				items.Remove(items.OrderBy(pair => CleanupOrder(pair.Value)).First().Key);
			}
			items[key] = new CachedItem { value = value, added = now, lastAccess = now, expires = now + ttl };
		}
	}

	public bool ContainsKey(string key) {
		CachedItem item;
		// Expiry is inclusive: an entry added at 100 with a ttl of 10 is gone at 110.
		if (items.TryGetValue(key, out item) && item.expires <= Toolkit.CurrentTimeSeconds()) {
			items.Remove(key);
		}
		return items.ContainsKey(key);
	}

	/// <summary>
	/// The entry with the lowest value is dropped first.
	/// </summary>
	private double CleanupOrder(CachedItem item) {
		switch (strategy) {
		case CleanupStrategy.CLEANUP_BY_LAST_ACCESS:
			return item.lastAccess;
		case CleanupStrategy.CLEANUP_BY_LAST_ADDED:
			return item.added;
		case CleanupStrategy.CLEANUP_BY_REMAINING_TTL:
			return item.expires;
		default:
			// This default case covers CLEANUP_BY_ACCESS_COUNT, so the entry read the fewest times
			// is dropped.
			return item.accessCount;
		}
	}
}
