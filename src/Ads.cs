/// <summary>
/// Declares five language codes and an interface for caching, showing and checking ads.
/// </summary>
public enum Language {
	De,
	En,
	Es,
	Fr,
	It
}

public interface DisplayableAd {
	void CacheInterstitial();
	bool HasCachedInterstitial();
	void ShowInterstitial();
	bool IsShowingInterstitial();
	bool IsShowingBanner();
}
