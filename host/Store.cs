// The store's part of the scenes: the level packs of the screen's bundle take the code's ids at run time, the products the
// store asks Google Play about, and the bundle button prefab that BundleDisplaySystem shows on the level packs screen.
using System.Linq;
using Device;
using UnityEngine;

static class Store
{
	/// <summary>The bundle the level packs screen offers: the code's three-pack bundle led by its own id for the third pack.</summary>
	public static string Bundle;

	/// <summary>Packs 3 to 5 take the bundle's pack ids (PromoBundles); the device lists the bundle as catalogue.json's "bundle1".</summary>
	public static void Rename(LevelSequence[] packs)
	{
		Bundle = PromoBundles.BundleKeys.First(k => PromoBundles.GetBundleContents(k).Length == 3
			&& LevelSequence.RetrieveShortNameIdentifier(PromoBundles.GetBundleContents(k)[0]) == packs[2].productIdentifier);
		string[] contents = PromoBundles.GetBundleContents(Bundle);
		for (int i = 0; i < contents.Length; i++) Assets.Rename(packs[2 + i], contents[i]);
		AndroidDevice.CatalogueIds[Bundle] = "bundle1";
	}

	/// <summary>What StoreKit sells (GooglePlayStore.productIdentifiers): every pack and the bundle.</summary>
	public static string[] Products(LevelSequence[] packs)
	{
		return packs.Select(p => p.productIdentifier).Append(Bundle).ToArray();
	}

	/// <summary>The bundle button: title, price, struck-out original price, time left, the container its packs move into,
	/// the purchase scripts, and the particles and sound of its first appearance. No trigger pack: it shows on the first visit.</summary>
	public static BundleDisplayButton BundleButton()
	{
		GameObject bundle = Make.Prefab("Bundle");
		Make.Add<BoxCollider>(bundle, c => c.size = new Vector3(540, 700, 1));
		Make.Add<UIButton>(bundle);
		Make.Add<MenuSoundsButton>(bundle);
		UILabel title = Make.Label(bundle, "Bundle Title", "", 0, 60), price = Make.Label(bundle, "Bundle Price", "", 180, 20);
		UILabel original = Make.Label(bundle, "Original Price", "", 180, 50), timeLeft = Make.Label(bundle, "Time Left", "", -180, 20);
		UISlicedSprite strike = Make.Child<UISlicedSprite>(bundle, "Original Price Strike");
		GameObject packs = Make.Child(bundle, "Packs");
		Make.Add<StoreKitPurchase>(bundle, p => { p.productIdentifier = Bundle; p.priceLabel = price; });
		Make.Add<PromoPurchase>(bundle, p => p.productIdentifier = Bundle);
		return Make.Add<BundleDisplayButton>(bundle, b => {
			b.levelPackContainer = packs;
			b.titleLabel = title; b.priceLabel = price; b.originalPriceLabel = original; b.originalPriceLabelStrike = strike; b.timeLeftValueLabel = timeLeft;
			b.firstAppearParticles = Make.Child<ParticleSystem>(bundle, "Bundle Sparkles");
			b.playSound = Make.Sound(bundle, "bundle appears");
			b.skuIdentifier = Bundle;
			b.triggerLevelSequenceId = string.Empty;
		});
	}
}
