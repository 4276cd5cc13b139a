// Plays the part of Unity's scene file: builds the game's objects in code on the engine stand-in, the
// templates that Game instantiates kept under an inactive object as prefabs are, and turns typed
// commands into clicks, flicks, screen sizes and focus changes. Art is blank: images have no sprite.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Velnotia.Notifications;

/// <summary>
/// Holds the Game component and the canvas it sits on; Program calls Command for each typed line
/// and PrintNewItems once per frame, both from its loop.
/// </summary>
public class Scene
{
	public readonly Game Game;
	readonly GameObject canvas;
	/// <summary>
	/// Content children already written by PrintNewItems; nothing removes an entry, so an object is
	/// never printed twice.
	/// </summary>
	readonly HashSet<GameObject> printed = new HashSet<GameObject>();

	public Scene()
	{
		// Set first: Program builds the save folder path from productName right after this
		// constructor returns.
		Application.productName = "Leona";
		canvas = new GameObject("Canvas");
		Game = canvas.AddComponent<Game>();

		GameObject scroll = Child("Scroll", canvas);
		Game.Scroll = scroll.AddComponent<ScrollRect>();
		Game.Content = Child("Content", scroll).GetComponent<RectTransform>();
		Game.Scroll.content = Game.Content;
		Game.ScrollBar = Child<Image>("ScrollBar", canvas).gameObject.AddComponent<CanvasGroup>();
		Game.ScrollBar.alpha = 0;
		Game.OpenSettings = Child<Image>("OpenSettings", canvas).gameObject.AddComponent<Button>();
		Game.Settings = Child<Image>("Settings", canvas).gameObject.AddComponent<CanvasGroup>();
		Game.Settings.alpha = 0;
		Game.Settings.blocksRaycasts = false;
		Game.CloseSettings = Child<Image>("CloseSettings", Game.Settings.gameObject).gameObject.AddComponent<Button>();
		Game.MusicButton = Toggle("MusicButton", Game.Settings.gameObject);
		Game.SoundButton = Toggle("SoundButton", Game.Settings.gameObject);
		Game.Splash = Child<Image>("Splash", canvas);
		Game.Tittle1 = Child<Image>("Tittle1", canvas);
		Game.Tittle2 = Child<Image>("Tittle2", canvas);

		// Templates live under an inactive parent, so Host.RunFrame and Instantiate's Wake skip
		// them; a copy from Instantiate has no parent and its own active flag, so it comes out
		// active.
		GameObject prefabs = Child("Prefabs", canvas);
		prefabs.SetActive(false);
		// Each AudioSource plays in Awake, so these sound once for every copy Instantiate makes of
		// them.
		Game.Music = Child<AudioSource>("Music", prefabs);
		Game.MessageSound = Child<AudioSource>("MessageSound", prefabs);
		Game.ButtonSound = Child<AudioSource>("ButtonSound", prefabs);

		// Reveal gives the text the Gradient mesh effect, its gradient holding the two fully
		// opaque default keys.
		Game.TextItem = Reveal(Child<Text>("TextItem", prefabs, 600, 0).gameObject);
		Game.TextItem.AddComponent<TextItem>();

		Game.SelectItem = Reveal(Child<Image>("SelectItem", prefabs, 1000, 369).gameObject);
		Game.SelectItem.AddComponent<SelectItem>();
		// Command finds these two buttons by the names Select1 and Select2; they start visible,
		// while the Answer and Separator groups start at alpha 0.
		Child<Text>("Text", Group("Select1", Game.SelectItem, 1).AddComponent<Button>().gameObject, 400, 0);
		Child<Text>("Text", Group("Select2", Game.SelectItem, 1).AddComponent<Button>().gameObject, 400, 0);
		Child<Text>("Text", Group("Answer", Game.SelectItem, 0), 800, 0);
		GameObject separator = Group("Separator", Game.SelectItem, 0);
		Child<Image>("img3", separator);
		Child<Image>("img4", separator);
		Child<Image>("img1", Game.SelectItem);
		Child<Image>("img2", Game.SelectItem);

		Game.WaitItem = Child("WaitItem", prefabs, 1000, 120);
		Game.WaitItem.AddComponent<WaitItem>();
		Reveal(Child<Text>("Text", Game.WaitItem, 1000, 0).gameObject);

		Game.FinalItem = Child("FinalItem", prefabs, 1000, 200);
		Game.FinalItem.AddComponent<FinalItem>();
		Reveal(Child<Image>("End", Game.FinalItem).gameObject);

		Game.TrailItem = Child<Trail>("TrailItem", prefabs, 1000, 100);
		// Six dots named trail1 to trail6; dot i gets Pulse(i), so the dots light one after
		// another as the gradient time moves through sevenths.
		for (int i = 1; i <= 6; i++)
		{
			Child<Image>("trail" + i, Game.TrailItem.gameObject);
		}
		Game.TrailItem.gradient1 = Pulse(1);
		Game.TrailItem.gradient2 = Pulse(2);
		Game.TrailItem.gradient3 = Pulse(3);
		Game.TrailItem.gradient4 = Pulse(4);
		Game.TrailItem.gradient5 = Pulse(5);
		Game.TrailItem.gradient6 = Pulse(6);

		Comics comics = Child<Comics>("ComicsItem", prefabs);
		comics.gameObject.AddComponent<CanvasGroup>().alpha = 0;
		Game.ComicsItem = comics.gameObject;
		comics.ContentTransform = Child("Content", Game.ComicsItem).GetComponent<RectTransform>();
		comics.ContentItem = Child("Page", comics.ContentTransform.gameObject).GetComponent<RectTransform>();
		comics.ComicsItem = Child("ComicsItem", comics.ContentTransform.gameObject);
		comics.ComicsItem.SetActive(false);
		for (int i = 1; i <= 4; i++)
		{
			Child<Image>("Panel" + i, comics.ComicsItem, 2048, 1151);
		}
		comics.BlackItem = Child<Image>("Black", comics.ContentTransform.gameObject);
		comics.BlackItem.color = new Color(0, 0, 0, 0);
		comics.BackItem = Child<Image>("Back", comics.ContentTransform.gameObject, 1280, 0).rectTransform;
		comics.TextItem = Child<Text>("Text", comics.BackItem.gameObject, 1200, 0);

		Resize(720, 1280);
	}

	/// <summary>
	/// Every GameObject here starts with a RectTransform, so the size is set on it directly; width
	/// and height default to 0.
	/// </summary>
	static GameObject Child(string name, GameObject parent, float width = 0, float height = 0)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		return child;
	}

	static T Child<T>(string name, GameObject parent, float width = 0, float height = 0) where T : Component, new()
	{
		return Child(name, parent, width, height).AddComponent<T>();
	}

	static GameObject Reveal(GameObject gameObject)
	{
		gameObject.AddComponent<Gradient>().gradient = new UnityEngine.Gradient();
		return gameObject;
	}

	static GameObject Group(string name, GameObject parent, float alpha)
	{
		GameObject group = Child(name, parent);
		group.AddComponent<CanvasGroup>().alpha = alpha;
		return group;
	}

	static Button Toggle(string name, GameObject parent)
	{
		Button button = Child<Button>(name, parent);
		Child<Image>("On", button.gameObject);
		Child<Image>("Off", button.gameObject);
		return button;
	}

	/// <summary>
	/// Alpha rises from 0 at (index-1)/7 to 1 at index/7 and falls to 0 at (index+1)/7. At time 5/7
	/// only Pulse(5) gives 1: dots 4 and 6 sit exactly on a zero key and the others lie past their
	/// last key.
	/// </summary>
	static UnityEngine.Gradient Pulse(int index)
	{
		return new UnityEngine.Gradient
		{
			alphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(0, (index - 1) / 7f), new GradientAlphaKey(1, index / 7f), new GradientAlphaKey(0, (index + 1) / 7f) }
		};
	}

	/// <summary>
	/// ToList copies the child list, so a caller can reparent or destroy children while it
	/// iterates.
	/// </summary>
	static IEnumerable<Transform> Children(Transform transform)
	{
		return Enumerable.Range(0, transform.childCount).Select(transform.GetChild).ToList();
	}

	static IEnumerable<Transform> Descendants(Transform transform)
	{
		return new[] { transform }.Concat(Children(transform).SelectMany(Descendants));
	}

	/// <summary>
	/// The canvas is centred on its own half size and the scroll view takes the whole screen; for
	/// 720 by 1280 the canvas sits at (360, 640) and the scroll view at (0, 640).
	/// </summary>
	void Resize(float width, float height)
	{
		RectTransform screen = canvas.GetComponent<RectTransform>();
		screen.sizeDelta = new Vector2(width, height);
		screen.anchoredPosition = new Vector2(width / 2, height / 2);
		RectTransform scroll = Game.Scroll.GetComponent<RectTransform>();
		scroll.sizeDelta = screen.sizeDelta;
		scroll.anchoredPosition = new Vector2(0, height / 2);
	}

	public List<SelectItem> Choices
	{
		get
		{
			// Only direct children of Content that carry a SelectItem, in display order,
			// recomputed on every read.
			return Children(Game.Content).Select(child => child.GetComponent<SelectItem>()).Where(item => item != null).ToList();
		}
	}

	public bool Command(string line)
	{
		// RemoveEmptyEntries makes extra spaces harmless; an empty line has no first word, so it
		// falls to the default branch and prints the list.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault())
		{
			case "1":
			case "2":
				// K counts from 1 and defaults to the last choice, so "2 1" presses Select2 on the
				// first one; zero, negative or too large K gives null and nothing is pressed, and
				// a K that is not a number throws FormatException, which Program reports.
				SelectItem choice = Choices.ElementAtOrDefault(words.Length > 1 ? int.Parse(words[1]) - 1 : Choices.Count - 1);
				choice?.transform.Find("Select" + words[0]).GetComponent<Button>().Press();
				break;
			case "settings":
				Game.OpenSettings.Press();
				break;
			case "close":
				Game.CloseSettings.Press();
				break;
			case "music":
				Game.MusicButton.Press();
				break;
			case "sound":
				Game.SoundButton.Press();
				break;
			case "pause":
				Host.Focus(false);
				break;
			case "resume":
				Host.Focus(true);
				break;
			case "scroll":
				// Only sets the vertical speed; the ScrollRect's Update moves and slows the
				// content on later frames, and a negative value moves it toward position 0.
				Game.Scroll.velocity = new Vector2(0, float.Parse(words[1]));
				break;
			case "size":
				Resize(float.Parse(words[1]), float.Parse(words[2]));
				break;
			case "look":
				Look();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("commands: 1, 2, 1 K, 2 K, settings, close, music, sound, pause, resume, scroll V, size W H, look, quit");
				break;
		}
		return true;
	}

	public void PrintNewItems()
	{
		// printed.Add returns false for an object seen before, so each Content child passes this
		// filter only the first time.
		foreach (Transform child in Children(Game.Content).Where(child => printed.Add(child.gameObject)))
		{
			BaseItem item = child.GetComponent<BaseItem>();
			string[] texts = Descendants(child).Select(text => text.GetComponent<Text>()?.text).Where(text => !string.IsNullOrEmpty(text)).ToArray();
			// A child without a BaseItem prints as "(typing...)"; otherwise the type name and
			// every non-empty Text below it, joined with " / ".
			Console.WriteLine(item == null ? "(typing...)" : item.GetType().Name + (texts.Length == 0 ? "" : ": " + string.Join(" / ", texts)));
		}
	}

	void Look()
	{
		Show(canvas.transform, 1);
		Console.WriteLine("settings panel alpha {0:0.##}; music {1}; sound {2}", Game.Settings.alpha, Icon(Game.MusicButton), Icon(Game.SoundButton));
		Console.WriteLine("notifications scheduled: {0}", AndroidNotifications.Scheduled.Count);
		new DataHolder { notifications = AndroidNotifications.Scheduled }.print();
	}

	static string Icon(Button button)
	{
		return button.transform.Find("On").GetComponent<Image>().color.a > 0 ? "on" : "muted";
	}

	static void Show(Transform transform, float alpha)
	{
		if (!transform.gameObject.activeSelf)
		{
			return;
		}
		// CanvasGroup alphas multiply down the tree: under the settings panel at alpha 0 every
		// graphic comes out 0 and is skipped, though its children are still visited; an inactive
		// object ends its whole branch.
		alpha *= transform.GetComponent<CanvasGroup>()?.alpha ?? 1;
		Graphic graphic = transform.GetComponent<Graphic>();
		if (graphic != null && graphic.color.a * alpha > 0)
		{
			Text text = graphic as Text;
			Console.WriteLine("{0}{1}, alpha {2:0.##}", transform.gameObject.name, text == null ? "" : " \"" + text.text + "\"", graphic.color.a * alpha);
		}
		foreach (Transform child in Children(transform))
		{
			Show(child, alpha);
		}
	}
}
