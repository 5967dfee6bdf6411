// The button feedback and layout scripts on the menus' objects: highlights fading over held buttons, the title's art that plays on a
// touch, the parts left out on some platforms and screen shapes, the help text laid out top to bottom and aligned to its language.
using System.Linq;
using SmoothMoves;
using UnityEngine;

static class Feedback
{
	/// <summary>A white highlight over the button, clear until it is pressed.</summary>
	static UISprite Overlay(GameObject button, string name)
	{
		UISprite overlay = Make.Sprite(button, name, "white");
		overlay.alpha = 0;
		return overlay;
	}

	/// <summary>The mute button's highlight, over its sound-on or sound-off look as the sound is when pressed.</summary>
	public static void Mute(MuteButton mute)
	{
		UISprite on = Overlay(mute.gameObject, "On Overlay"), off = Overlay(mute.gameObject, "Off Overlay");
		Make.Add<OnClickFadeMuteButtonOverlay>(mute.gameObject, o => { o.muteButton = mute; o.onOverlay = on; o.offOverlay = off; });
	}

	/// <summary>The title: a highlight on each of its other buttons, its art playing on any touch (ClickToPlay), the frame left out on
	/// screens as tall as 16:10 or taller (DestroyOnAwakeIPhone5), the side bars likewise (DestroyOnAwakeOnUnsupportedScreenRatios), and
	/// the more-games button left out on Windows Phone, where its neighbours close up (DestroyMoreGamesButtonOnPlatforms).</summary>
	public static void Title(GameObject screen)
	{
		foreach (UIButton button in screen.GetComponentsInChildren<UIButton>(true))
			if (button.GetComponent<MuteButton>() == null) {
				UISprite overlay = Overlay(button.gameObject, "Overlay");
				Make.Add<OnClickFadeOverlay>(button.gameObject, f => f.overlay = overlay);
			}
		BoneAnimation art = Make.Child<BoneAnimation>(screen, "Title Art");
		Make.Add<ClickToPlay>(art.gameObject, c => c.playAnimations = new[] { new ClickToPlay.PlayAnim { boneAnimation = art, animToPlay = "bounce" } });
		Make.Add<DestroyOnAwakeIPhone5>(Make.Sprite(screen, "Title Frame", "frame").gameObject);
		Make.Add<DestroyOnAwakeOnUnsupportedScreenRatios>(Make.Sprite(screen, "Side Bars", "side bars").gameObject);
		Make.Add<DestroyMoreGamesButtonOnPlatforms>(screen.transform.Find("More Games").gameObject, d => {
			d.platforms = new[] { RuntimePlatform.WP8Player };
			d.neighbours = new[] { screen.transform.Find("Facebook").gameObject, screen.transform.Find("Mute").gameObject };
			d.neighbourLocalXPositionsToSetOnDestroy = new[] { 0f, 100f };
		});
	}

	/// <summary>The help text: lines 32 pixels high, each aligned to the language's side (LanguageAlign) and placed under the one above
	/// (PutLabelAfterLabel, run top to bottom by FollowManager), and the picture under the text once it is placed (PutWidgetAfterWidget).</summary>
	public static void Help(GameObject screen, UILabel first, params UILabel[] below)
	{
		PutLabelAfterLabel[] placed = new PutLabelAfterLabel[below.Length];
		for (int i = 0; i < below.Length; i++) {
			UILabel above = i == 0 ? first : below[i - 1];
			placed[i] = Make.Add<PutLabelAfterLabel>(below[i].gameObject, p => { p.follow = above; p.offset = -24; });
		}
		foreach (UILabel label in below.Prepend(first)) {
			label.transform.localScale = new Vector3(32, 32, 1);
			Make.Add<LanguageAlign>(label.gameObject);
		}
		Make.Add<FollowManager>(screen, f => { f.firstLabel = first; f.labelsTopToBottom = placed; });
		Make.Add<PutWidgetAfterWidget>(Make.Sprite(screen, "Picture", "help picture").gameObject, p => {
			p.follow = below.Last(); p.offset = -24; p.doOnStart = true; p.endOfFrame = true;
		});
	}
}
