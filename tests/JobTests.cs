/*
 * Tests drive the game through Play, Host.RunFrame and typed Scene commands, then check what it
 * shows, saves and prints: intro and comic, arriving messages, waits, choices and rewinds,
 * resuming, settings, reminders, layout, the reveal mesh effect and the trail dots. Game time
 * passes only in frames a test runs. GameObject.Live, AndroidNotifications.Scheduled and
 * Trail.trailTicks are static, so the tests that make objects outside Play destroy them before
 * they end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Velnotia.Notifications;
using Xunit;

public class JobTests
{
	[Fact]
	public void NewGameLoadsTheStoryPlaysTheComicAndRunsTheIntro()
	{
		using Play play = new Play();
		// The first frame starts a new game: the comic appears as a direct child of the canvas and
		// the splash is opaque black.
		Host.RunFrame(0.1f);
		Assert.NotNull(play.Game.transform.Find("ComicsItem"));
		Assert.Equal(new Color(0, 0, 0, 1), play.Game.Splash.color);
		List<string> chain = new List<string>();
		// Records each distinct GameAction in order until MainAction, for at most 100 s of 0.1 s
		// frames; the splash must be white only from the third action on.
		for (int frame = 0; frame < 1000 && !(play.Game.GameAction is MainAction); frame++)
		{
			if (chain.LastOrDefault() != play.Game.GameAction.GetType().Name)
			{
				chain.Add(play.Game.GameAction.GetType().Name);
				Assert.Equal(chain.Count > 2, play.Game.Splash.color.Equals(Color.white));
			}
			Host.RunFrame(0.1f);
		}
		Assert.Equal(new[] { "Delay", "FadeOutBlack", "TittleAnimation", "Delay" }, chain);
		Assert.Contains("(sound) Music", play.Output);
		Assert.Equal(1, play.Game.Tittle2.color.a);
		// 1.1 s later the splash and first title have faded out, and then the first message
		// arrives.
		play.Frames(1.1f);
		Assert.Equal(0, play.Game.Splash.color.a);
		Assert.Equal(0, play.Game.Tittle1.color.a);
		Assert.True(play.Until(() => play.Items.Count == 1));
		Assert.Equal("Hello? Is anyone there?", play.Items[0].BlockItem.Text);
	}

	[Fact]
	public void ComicHoldsEachPanelFadesThroughBlackAndTurnsOnAPortraitScreen()
	{
		using Play play = new Play();
		// 0.8 s in, the comic is fully shown and, on the default 720 by 1280 screen, turned 90
		// degrees with its sides swapped to 1280 by 720.
		play.Frames(0.8f);
		Comics comics = play.Game.transform.Find("ComicsItem").GetComponent<Comics>();
		CanvasGroup group = comics.GetComponent<CanvasGroup>();
		Transform panel = comics.ContentItem.GetChild(0);
		string caption = comics.TextItem.text;
		Assert.Equal(1, group.alpha);
		Assert.Equal(90, comics.ContentTransform.localEulerAngles.z);
		Assert.Equal(new Vector2(1280, 720), comics.ContentTransform.sizeDelta);
		Assert.StartsWith("This story happened", caption);
		play.Frames(6.5f);
		Assert.Equal(caption, comics.TextItem.text);
		Assert.True(panel.localScale.x > 1);
		// Steps at most 2 s until the caption changes; by then the black overlay is opaque and
		// Panel2 is the first child.
		for (int frame = 0; frame < 20 && comics.TextItem.text == caption; frame++)
		{
			Host.RunFrame(0.1f);
		}
		Assert.Equal(1, comics.BlackItem.color.a);
		Assert.Equal("Panel2", comics.ContentItem.GetChild(0).gameObject.name);
		// A landscape screen undoes the rotation on the next frame; 30 s later the comic has
		// ended, invisible, letting clicks through, with no panels.
		play.Scene.Command("size 1280 720");
		play.Frames(0.1f);
		Assert.Equal(0, comics.ContentTransform.localEulerAngles.z);
		play.Frames(30);
		Assert.Equal(0, group.alpha);
		Assert.False(group.blocksRaycasts);
		Assert.Equal(0, comics.ContentItem.childCount);
	}

	[Fact]
	public void MessagesArriveOneByOneWithRevealSoundTrailAndScroll()
	{
		using Play play = new Play(Play.Progress(0, TimeSpan.FromMinutes(5), Play.Start));
		play.Scene.Command("size 720 400");
		play.Intro();
		Host.RunFrame(0.02f);
		Assert.Single(play.Items);
		Assert.DoesNotContain("MessageSound", play.Output);
		Transform trail = null;
		Assert.True(play.Until(() => (trail = play.Game.Content.Find("TrailItem")) != null));
		Assert.True(play.Until(() => play.Items.Count == 2));
		Text text = play.Items[1].GetComponent<Text>();
		Assert.True(text.color.a < 1);
		Assert.True(text.GetComponent<Gradient>().isEnabled);
		Assert.Contains("(sound) MessageSound", play.Output);
		Assert.True(play.Until(() => !trail.gameObject.activeSelf && text.color.a == 1));
		// Content is 400 taller than its items whatever the screen size, while its position,
		// content height minus the 400-high screen, is the end of the scroll range.
		Assert.Equal(400 + play.Items.Sum(item => item.Height), play.Game.Content.sizeDelta.y);
		Assert.Equal(play.Game.Content.sizeDelta.y - 400, play.Game.Content.anchoredPosition3D.y);
		// A downward flick shows the scroll bar within 0.3 s, and it fades back to 0 within 5 s.
		play.Scene.Command("scroll -2000");
		play.Frames(0.3f);
		Assert.True(play.Game.ScrollBar.alpha > 0);
		play.Frames(5);
		Assert.Equal(0, play.Game.ScrollBar.alpha);
	}

	[Fact]
	public void WaitHoldsTheStoryForItsMinutesAcrossARestart()
	{
		using (Play play = new Play(Play.Progress(4, TimeSpan.Zero, Play.Start)))
		{
			play.Intro();
			// With zero time given to Play.Progress the fifth item does not arrive before Until
			// gives up at 2; with two minutes it does.
			Assert.False(play.Until(() => play.Items.Count == 5, 2));
			Assert.Equal("The captain went up on deck...", play.Items[3].transform.Find("Text").GetComponent<Text>().text);
		}
		using (Play play = new Play(Play.Progress(4, TimeSpan.FromMinutes(2), Play.Start)))
		{
			play.Intro();
			Assert.True(play.Until(() => play.Items.Count == 5));
		}
	}

	[Fact]
	public void ChoiceAnswersSavesAndGoesOnInTheChosenBlock()
	{
		using Play play = new Play(Play.Progress(5, TimeSpan.FromMinutes(2), Play.Start));
		play.Intro();
		Assert.True(play.Until(() => play.Scene.Choices.Count == 1));
		SelectItem choice = play.Scene.Choices[0];
		// Both buttons of the last choice are pressed in a row, yet the history records one
		// answer, ending with Pump, before any frame runs.
		play.Scene.Command("1");
		play.Scene.Command("2");
		Assert.Contains("(sound) ButtonSound", play.Output);
		Assert.Equal(new[] { Play.Start, Play.Pump }, play.Saved.History);
		Assert.True(play.Until(() => play.Items.Count == 7));
		Assert.Equal("We pumped all night.", play.Items[6].BlockItem.Text);
		Assert.Equal(0, choice.transform.Find("Select1").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(0, choice.transform.Find("Select2").GetComponent<CanvasGroup>().alpha);
		Transform answer = choice.transform.Find("Answer");
		Assert.Equal(1, answer.GetComponent<CanvasGroup>().alpha);
		Assert.Equal("Man the pumps!", answer.Find("Text").GetComponent<Text>().text);
	}

	[Fact]
	public void AfterTheEndAnEarlierChoiceCutsTheStoryBackAndTakesTheOtherBranch()
	{
		using Play play = new Play(Play.Progress(1, TimeSpan.FromMinutes(2), Play.Start, Play.Boats));
		play.Intro();
		Assert.True(play.Until(() => play.Items.Last() is FinalItem));
		// Picking Boats again on the first choice leaves the history as it is; picking Pump cuts
		// it back to Start then Pump.
		play.Scene.Command("2 1");
		Assert.Equal(new[] { Play.Start, Play.Boats }, play.Saved.History);
		play.Scene.Command("1 1");
		Assert.Equal(new[] { Play.Start, Play.Pump }, play.Saved.History);
		// The eight items stay for 0.2 s; 0.5 s later two are gone and the content has shrunk to
		// fit the six left, before the Pump branch adds its seventh.
		play.Frames(0.2f);
		Assert.Equal(8, play.Items.Count);
		float shrinking = play.Game.Content.sizeDelta.y;
		play.Frames(0.5f);
		List<BaseItem> items = play.Items;
		Assert.Equal(6, items.Count);
		Assert.Equal(400 + items.Sum(item => item.Height), play.Game.Content.sizeDelta.y);
		Assert.True(shrinking > play.Game.Content.sizeDelta.y);
		Assert.True(play.Until(() => play.Items.Count == 7));
		Assert.Equal("We pumped all night.", play.Items[6].BlockItem.Text);
	}

	[Fact]
	public void ResumeRebuildsThePastWithItsAnswersAndPlaysNoComic()
	{
		using Play play = new Play(Play.Progress(1, TimeSpan.FromMinutes(2), Play.Start, Play.Pump));
		play.Scene.Command("size 720 600");
		// One frame rebuilds all seven items, answer included, plays no comic and scrolls to the
		// end: content height minus the 600 screen.
		Host.RunFrame(0.1f);
		Assert.Null(play.Game.transform.Find("ComicsItem"));
		Assert.Equal(7, play.Items.Count);
		Assert.Equal("We pumped all night.", play.Items[6].BlockItem.Text);
		Transform answer = play.Scene.Choices[0].transform.Find("Answer");
		Assert.Equal(1, answer.GetComponent<CanvasGroup>().alpha);
		Assert.Equal("Man the pumps!", answer.Find("Text").GetComponent<Text>().text);
		Assert.Equal(play.Game.Content.sizeDelta.y - 600, play.Game.Content.anchoredPosition3D.y);
	}

	[Fact]
	public void SettingsPanelFadesAndTogglesSwapIconsMuteAndSave()
	{
		using Play play = new Play();
		Host.RunFrame(0.1f);
		play.Scene.Command("settings");
		// The panel fades in within 0.6 s; both toggles are saved off and their icons swapped by
		// the next frame.
		play.Frames(0.6f);
		Assert.Equal(1, play.Game.Settings.alpha);
		play.Scene.Command("music");
		play.Scene.Command("sound");
		Host.RunFrame(0.1f);
		Assert.False(play.Saved.IsMusicEnabled);
		Assert.False(play.Saved.IsSoundEnabled);
		foreach (Button button in new[] { play.Game.MusicButton, play.Game.SoundButton })
		{
			Assert.Equal(0, button.transform.Find("On").GetComponent<Image>().color.a);
			Assert.Equal(1, button.transform.Find("Off").GetComponent<Image>().color.a);
		}
		play.Scene.Command("close");
		// With sound off, the close click's ButtonSound is the last line printed and is marked
		// muted.
		Assert.EndsWith("(sound) ButtonSound, muted" + Environment.NewLine, play.Output);
		play.Frames(0.6f);
		Assert.Equal(0, play.Game.Settings.alpha);
		play.Scene.Command("music");
		Assert.True(play.Saved.IsMusicEnabled);
	}

	[Fact]
	public void LosingFocusSavesAndAtAWaitSchedulesTheReminderThatRegainingFocusClears()
	{
		using Play play = new Play(Play.Progress(4, TimeSpan.Zero, Play.Start));
		play.Intro();
		Host.RunFrame(0.02f);
		// At a wait, losing focus schedules exactly one reminder titled with the product name and
		// due in about a minute; regaining focus empties the list.
		play.Scene.Command("pause");
		NotificationInstance reminder = Assert.Single(AndroidNotifications.Scheduled);
		Assert.Equal("Leona", reminder.Title);
		Assert.InRange(reminder.Delay.TotalSeconds, 55, 61.5);
		play.Scene.Command("resume");
		Assert.Empty(AndroidNotifications.Scheduled);
	}

	[Fact]
	public void ResizeLaysOutSplashAndChatAndScrollingBringsHiddenItemsBack()
	{
		using Play play = new Play(Play.Progress(5, TimeSpan.FromMinutes(2), Play.Start));
		Host.RunFrame(0.1f);
		RectTransform splash = play.Game.Splash.GetComponent<RectTransform>();
		// On 720 by 1280 the splash fills the height at 2048:1151, about 2277.5 by 1280; at 1280
		// by 300 it fills the width, about 1280 by 719.4.
		Assert.Equal(new Vector2(1280 * 2048 / 1151f, 1280), splash.sizeDelta);
		play.Scene.Command("size 1280 300");
		play.Frames(0.2f);
		Assert.Equal(new Vector2(1280, 1280 * 1151 / 2048f), splash.sizeDelta);
		List<BaseItem> items = play.Items;
		Assert.Equal(400 + items.Sum(item => item.Height), play.Game.Content.sizeDelta.y);
		// Items stack downward, each starting where the one above ends; at the end of the scroll
		// range only later items are active, and flicking toward the top swaps the first and
		// fifth.
		Assert.Equal(items[0].Y - items[0].Height, items[1].Y);
		Assert.False(items[0].gameObject.activeSelf);
		Assert.True(items[4].gameObject.activeSelf);
		play.Scene.Command("scroll -800");
		play.Frames(3);
		Assert.True(items[0].gameObject.activeSelf);
		Assert.False(items[4].gameObject.activeSelf);
	}

	[Fact]
	public void RevealSplitsTrianglesAtEachAlphaKeyAndTakesAlphaFromTheKeys()
	{
		Gradient effect = new GameObject("Text").AddComponent<Gradient>();
		// Alpha 1 at a quarter and 0 at three quarters over x from 0 to 100 puts cuts at 25 and
		// 75; both the rectangle and the single triangle must come out split there, no triangle
		// crossing a cut.
		effect.gradient = new UnityEngine.Gradient { alphaKeys = new[] { new GradientAlphaKey(1, 0.25f), new GradientAlphaKey(0, 0.75f) } };
		effect.isEnabled = true;
		effect.left = 0;
		effect.right = 100;
		foreach ((int, int)[] points in new[] { new[] { (0, 0), (0, 10), (100, 10), (100, 10), (100, 0), (0, 0) }, new[] { (0, 0), (25, 10), (100, 0) } })
		{
			VertexHelper helper = new VertexHelper();
			helper.AddUIVertexTriangleStream(points
				.Select(point => new UIVertex { position = new Vector3(point.Item1, point.Item2, 0), color = new Color32(255, 255, 255, 255) }).ToList());
			effect.ModifyMesh(helper);
			List<UIVertex> mesh = new List<UIVertex>();
			helper.GetUIVertexStream(mesh);
			Assert.Equal(new float[] { 0, 25, 75, 100 }, mesh.Select(vertex => vertex.position.x).Distinct().OrderBy(x => x));
			for (int i = 0; i < mesh.Count; i += 3)
			{
				float[] xs = mesh.GetRange(i, 3).Select(vertex => vertex.position.x).ToArray();
				Assert.DoesNotContain(new float[] { 25, 75 }, cut => xs.Min() < cut && cut < xs.Max());
			}
			// Alpha is full at x 0 and 25 and zero at 75 and 100, so every vertex left of 50 has
			// 255.
			Assert.All(mesh, vertex => Assert.Equal(vertex.position.x < 50 ? 255 : 0, vertex.color.a));
		}
		UnityEngine.Object.Destroy(effect.gameObject);
	}

	[Fact]
	public void TrailDotsPulseInTurnFadeInAndFadeOut()
	{
		using Play play = new Play();
		Trail trail = UnityEngine.Object.Instantiate(play.Game.TrailItem);
		play.Frames(0.6f);
		// With the shared tick at 5/7, a zero-length frame lights only dot 5, whose Pulse peaks
		// there.
		Trail.trailTicks = 5 / 7f;
		Host.RunFrame(0);
		float[] alphas = Enumerable.Range(1, 6).Select(i => trail.transform.Find("trail" + i).GetComponent<Image>().color.a).ToArray();
		Assert.Equal(new float[] { 0, 0, 0, 0, 1, 0 }, alphas);
		trail.IsActive = false;
		play.Frames(0.6f);
		Assert.True(trail.IsRemove);
		UnityEngine.Object.Destroy(trail.gameObject);
	}

	[Fact]
	public void DataHolderPrintsEveryNotification()
	{
		DataHolder holder = new DataHolder();
		holder.notifications.Add(new NotificationBuilder(1, "first", "text").build());
		holder.notifications.Add(new NotificationBuilder(2, "second", "text").build());
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		// Output is captured and Console.Out put back before asserting; the pattern needs the
		// second notification on a later line than the first.
		Console.SetOut(output);
		holder.print();
		Console.SetOut(console);
		Assert.Matches("first.*\n.*second", output.ToString());
	}
}
