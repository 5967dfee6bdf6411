/*
 * Drives one promo bundle button. SetPromotion points the attached PromoPurchase and
 * StoreKitPurchase at a product, fills the title and price labels, restarts the shine animation
 * and starts a countdown to the bundle's queued hide time. A struck-through original price comes
 * from StoreKit's tier 3 price for the product's currency or, failing that, from the summed price
 * of equally priced bundle contents. Destroying any instance raises the static onDestroyEvent.
 */
using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(StoreKitPurchase),typeof(PromoPurchase))]
public class BundleDisplayButton : MonoBehaviour 
{
	public GameObject levelPackContainer;
	/// <summary>
	/// Paired by index with connectorEnds; UpdateConnectorColor colours both arrays at the same
	/// index.
	/// </summary>
	public UISlicedSprite[] connectors;
	public UISlicedSprite[] connectorEnds;
	public UILabel titleLabel;
	public UILabel priceLabel;
	public UILabel originalPriceLabel;
	public UISlicedSprite originalPriceLabelStrike;
	public UILabel timeLeftValueLabel;
	public SmoothMoves.Sprite bigShine;
	public SmoothMoves.Sprite smallShine;
	public Color bigShineTargetColor;
	public Color smallShineTargetColor;
	public float strikeExtraWidth=8f;
	/// <summary>
	/// Degrees added to the big shine's z rotation every frame, not scaled by frame time; the small
	/// shine turns the other way by smallRotSpeed.
	/// </summary>
	public float bigRotSpeed=0.15f;
	public float smallRotSpeed=0.16f;
	public ParticleSystem firstAppearParticles;
	public string skuIdentifier;
	public string triggerLevelSequenceId;
	public bool requiresServerCheck;
	public PlaySound playSound;
	
	private bool isAnimating;
	private PromoPurchase promoPurchase;
	private StoreKitPurchase storeKitPurchase;

	/// <summary>
	/// Static, so listeners hear about the destruction of any bundle button, not one particular
	/// instance.
	/// </summary>
	public static event Action onDestroyEvent;
	
	public void SetPromotion(string productIdentifier) {
		if (bigShine != null && smallShine != null) {
			// Stops earlier shine and clock coroutines and clears both shines, so a repeated call
			// restarts the shine from invisible.
			StopAllCoroutines();
			bigShine.SetColor( Color.clear );
			smallShine.SetColor( Color.clear );
			StartCoroutine( this.ShineAnimation() );
		}
		if (promoPurchase == null)
			promoPurchase = GetComponent<PromoPurchase>();
		if (storeKitPurchase == null)
			storeKitPurchase = GetComponent<StoreKitPurchase>();
		UpdateLabels(productIdentifier);
		promoPurchase.productIdentifier = productIdentifier;
		storeKitPurchase.productIdentifier = productIdentifier;
		// The identifier must already be on promoPurchase here, because ClockAnim reads it on its
		// first step to look up the hide time.
		StartCoroutine(ClockAnim());
	}
	
	/// <summary>
	/// Updates the label once a second until the device clock reaches the queued hide time, then
	/// leaves 00:00:00; a hide time already passed skips the loop.
	/// </summary>
	private IEnumerator ClockAnim() {
		if (timeLeftValueLabel == null)
			yield break;
		
		long hideTime = PromoBundles.GetQueuedBundleHideTime(promoPurchase.productIdentifier);
		long now = DeviceUtils.SecondsSinceEpoch;
		while (now < hideTime) {
			now = DeviceUtils.SecondsSinceEpoch;
			long secondsLeft = hideTime - now;
			if (secondsLeft > 0) {
				// Hours are not wrapped: 3725 seconds gives 3725/3600 = 1, (3725/60)%60 = 2 and
				// 3725%60 = 5, shown as 01:02:05.
				timeLeftValueLabel.text = string.Format("{0:00}:{1:00}:{2:00}",
			                                         secondsLeft/(60*60),
			                                        (secondsLeft/60)%60,
			                                        secondsLeft%60);
				
			} else {
				timeLeftValueLabel.text = "00:00:00";
			}
			yield return new WaitForSeconds(1f);
		}
		timeLeftValueLabel.text = "00:00:00";
	}
	
	/// <summary>
	/// Fades both shines in over two seconds while rotating them in opposite directions, then
	/// cross-fades their alphas in two-second halves while isAnimating stays true.
	/// </summary>
	private IEnumerator ShineAnimation() {
		isAnimating = true;
		// delay animation a bit for a staggered effect
		float t = 0f;
		float delay = UnityEngine.Random.Range( 0.8f, 1.25f );
		while ( t < delay || !isAnimating ) {
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		Vector3 bigShineRot = bigShine.transform.localRotation.eulerAngles;
		Vector3 smallShineRot = smallShine.transform.localRotation.eulerAngles;
		float seesaw = 0f;
		const float seesawPeriod = 2f; // seconds
		bool isSeesawReversing = false;
		float bigShineAlphaMin = 0.25f;
		float bigShineAlphaMax = 1f;
		float smallShineAlphaMin = 0.2f;
		float smallShineAlphaMax = 0.8f;
		Color bigShineColor = bigShineTargetColor;
		Color smallShineColor = smallShineTargetColor;
		bigShineColor.a = 0;
		smallShineColor.a = 0;
		
		// animate in
		float timeToAnimateIn = 2f;
		t = 0f;
		while ( isAnimating && t < timeToAnimateIn ) {
			// Ends at big alpha 0.25, its minimum, and small alpha 0.8, its maximum, which is
			// exactly where the first seesaw half starts, so brightness does not jump.
			bigShineColor.a = Mathf.Lerp( 0, bigShineAlphaMin, t / timeToAnimateIn );
			smallShineColor.a = Mathf.Lerp( 0, smallShineAlphaMax, t / timeToAnimateIn );
			bigShine.SetColor( bigShineColor );
			smallShine.SetColor( smallShineColor );
			bigShine.SetColor( bigShineColor );  // make sure it shows through UIPanels :(
			smallShine.SetColor( smallShineColor );
			bigShineRot.z += bigRotSpeed;
			smallShineRot.z -= smallRotSpeed;
			bigShine.transform.localRotation = Quaternion.Euler( bigShineRot );
			smallShine.transform.localRotation = Quaternion.Euler( smallShineRot );
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame(); // not WFS(t) since emitters will be locked at 60 fps
		}
		// seesaw
		while ( isAnimating ) {
			seesaw += Time.deltaTime;
			// Each two-second half resets the timer and flips direction: unreversed, the big shine
			// rises from 0.25 to 1 while the small one falls from 0.8 to 0.2, and reversed swaps
			// these.
			if ( seesaw > seesawPeriod ) {
				seesaw = 0f;
				isSeesawReversing = !isSeesawReversing;
			}
			smallShineColor.a = isSeesawReversing 
				? Mathf.Lerp( smallShineAlphaMin, smallShineAlphaMax, seesaw / seesawPeriod ) 
				: Mathf.Lerp( smallShineAlphaMax, smallShineAlphaMin, seesaw / seesawPeriod );
			bigShineColor.a = isSeesawReversing
				? Mathf.Lerp( bigShineAlphaMax, bigShineAlphaMin, seesaw / seesawPeriod )
				: Mathf.Lerp( bigShineAlphaMin, bigShineAlphaMax, seesaw / seesawPeriod );
			bigShine.SetColor( bigShineColor );
			smallShine.SetColor( smallShineColor );
			bigShineRot.z += bigRotSpeed;
			smallShineRot.z -= smallRotSpeed;
			bigShine.transform.localRotation = Quaternion.Euler( bigShineRot );
			smallShine.transform.localRotation = Quaternion.Euler( smallShineRot );
			yield return new WaitForEndOfFrame(); // not WFS(t) since emitters will be locked at 60 fps
		}
		isAnimating = false;
	}
	
	/// <summary>
	/// Title uses the number of bundle contents, or a plain title when there are none; the price
	/// shows StoreKit's text or an unavailable message, and the strike is positioned only when an
	/// original price was shown.
	/// </summary>
	public void UpdateLabels( string productIdentifier ) {
		string[] bundleContents = PromoBundles.GetBundleContents(productIdentifier);
		if (bundleContents != null) {
			titleLabel.text = string.Format(Strings.BundlePackSpecialTitle, bundleContents.Length);
		} else {
			titleLabel.text = Strings.BundleTitle;
		}
		
		string formattedPrice = StoreKit.GetFormattedPrice(productIdentifier);
		bool priceAvailable = !string.IsNullOrEmpty(formattedPrice);
		if (priceAvailable) {
			priceLabel.text = formattedPrice;
			StoreKit.GetInstance().SetCachedPrice(productIdentifier, priceLabel.text);
		} else {
			priceLabel.text = Strings.LevelPackUnavailable;
		}
		
		// Short-circuits: the fallback runs only when no tier 3 price was found, and
		// SetupOriginalPrice has hidden the label by then, so a failed fallback leaves it hidden.
		if (SetupOriginalPrice(productIdentifier) || SetupFallbackOriginalPrice(bundleContents, formattedPrice))
			PositionOriginalPrice();
	}
	
	/// <summary>
	/// Needs at least two contents that share one price; that price times the count, rounded, must
	/// exceed the bundle price. Three packs at 1.00 against 2.49 give 3.00, whole, so 3 is shown.
	/// </summary>
	private bool SetupFallbackOriginalPrice(string[] bundleContents, string formattedPrice) {
		if (originalPriceLabel == null || bundleContents == null || bundleContents.Length < 2)
			return false;
		float presentPrice = StoreKit.GetFormattedPriceValue(formattedPrice);
		if (presentPrice.Equals(StoreKit.INVALID_FORMATTED_PRICE_VALUE))
			return false;
		bool areAllPricesEqual = StoreKit.AreAllFormattedPricesEqual(bundleContents);
		if (!areAllPricesEqual)
			return false;
		string singleContentItemId = bundleContents[0];
		string singleFormattedPrice = StoreKit.GetFormattedPrice(singleContentItemId);
		float singlePrice = StoreKit.GetFormattedPriceValue(singleFormattedPrice);
		if (singlePrice.Equals(StoreKit.INVALID_FORMATTED_PRICE_VALUE))
			return false;

		float fullPriceFloat = singlePrice * bundleContents.Length;
		if (fullPriceFloat <= presentPrice)
			return false;

		// Rounded to the nearest integer when either value is whole, so 2.4 against a price of 2
		// becomes 2 and fails the next check.
		float fullPrice = IsFloatAWholeNumber(fullPriceFloat) || IsFloatAWholeNumber(presentPrice)
            ? Mathf.FloorToInt(fullPriceFloat + 0.5f)
			: StoreKit.RoundToNearestTenthAndMinusAHundreth(fullPriceFloat);
		
		if (fullPrice <= presentPrice)
			return false;

		string priceValueFormat = StoreKit.GetPriceValueFormat( formattedPrice );
		if (priceValueFormat == null)
			return false;
		
		// The number takes the value format of the bundle's own price text and is then placed into
		// that text's surrounding format, so both prices share one layout.
		string formattedTier3Price = string.Format(priceValueFormat, fullPrice);
		string formattedPriceFormat = StoreKit.GetFormattedPriceFormat(formattedPrice);
		originalPriceLabel.text = string.Format(formattedPriceFormat, formattedTier3Price);
		ShowOriginalPrice();
		return true;
	}
	
	/// <summary>
	/// Compares with the nearest int converted back to float: 3.0 counts as whole, 2.97 does not.
	/// </summary>
	private bool IsFloatAWholeNumber(float floatValue) {
		return floatValue.Equals(Mathf.RoundToInt(floatValue));
	}
	
	private bool SetupOriginalPrice(string productIdentifier) {
		if (originalPriceLabel == null)
			return false;
		
		string formattedTier3Price = StoreKit.GetFormattedTier3Price( StoreKit.GetCurrencyCode(productIdentifier) );
		if ( !string.IsNullOrEmpty( formattedTier3Price ) ) {
			originalPriceLabel.text = formattedTier3Price;
			ShowOriginalPrice();
			return true;
		} else {
			HideOriginalPrice();
			return false;
		}
	}
	
	/// <summary>
	/// Puts the strike at the label's y plus half its scaled height and makes it as wide as the
	/// scaled label plus strikeExtraWidth: 5 units at scale 20 gives 100 + 8 = 108.
	/// </summary>
	private void PositionOriginalPrice() {
		if (originalPriceLabel != null && originalPriceLabelStrike != null) {
			Vector3 labelPos = originalPriceLabelStrike.transform.localPosition;
			labelPos.y = originalPriceLabel.transform.localPosition.y + originalPriceLabel.relativeSize.y 
				* originalPriceLabel.transform.localScale.y/2f;
			originalPriceLabelStrike.transform.localPosition = labelPos;
			Vector3 scale = originalPriceLabelStrike.transform.localScale;
			scale.x = originalPriceLabel.relativeSize.x * originalPriceLabel.transform.localScale.x
				+ strikeExtraWidth;
			originalPriceLabelStrike.transform.localScale = scale;
		}
	}
	
	private void ShowOriginalPrice() {
		if (originalPriceLabel != null)
			originalPriceLabel.cachedGameObject.SetActive(true);
		if (originalPriceLabelStrike != null)
			originalPriceLabelStrike.cachedGameObject.SetActive(true);
	}
	
	private void HideOriginalPrice() {
		if (originalPriceLabel != null)
			originalPriceLabel.cachedGameObject.SetActive(false);
		if (originalPriceLabelStrike != null)
			originalPriceLabelStrike.cachedGameObject.SetActive(false);
	}
	
	/// <summary>
	/// Reads promoPurchase, which SetPromotion assigns, so this relies on SetPromotion having run.
	/// </summary>
	public string GetProductIdentifier() {
		return promoPurchase.productIdentifier;
	}
	
	/// <summary>
	/// An index outside the connectors array leaves both colours unchanged.
	/// </summary>
	public void UpdateConnectorColor (int connectorIndex, Color connectorColor) {
		D.Assert(connectors.Length == connectorEnds.Length,
				"Connectors and connectorEnds length must be the same for bundle button!");
		if (connectors != null  && connectorIndex < connectors.Length && connectorIndex >= 0) {
			connectors[connectorIndex].color = connectorColor;
			connectorEnds[connectorIndex].color = connectorColor;
		}
	}
	
	void OnDestroy() {
		// BundleDisplaySystem listens to this to reposition the level pack table after a bundle
		// goes away.
		if (onDestroyEvent != null)
			onDestroyEvent();
	}
}
