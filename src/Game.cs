/*
 * Runs a timed, chat-style story on a Unity canvas. Start reads a tab-separated localization table
 * and a Block XML file into GUID-keyed lists. It then restores PlayerData from the save file, or
 * starts a new game, and rebuilds the visited blocks as GUI items. Each frame, Update(float)
 * reveals the next BlockItem of the current block once its delays have passed, and it animates
 * scrolling, content height and trails. Select records the chosen branch in the history and saves
 * it. Losing focus saves and schedules a notification for the next expected message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Velnotia.Notifications;

public class Game : MonoBehaviour
{
	/// <summary>
	/// Items are placed at -y + topIndent on a content area whose stacking starts from a 400-unit
	/// baseline.
	/// </summary>
	const float topIndent = 200;
	const float bottomIndent = 200;

	static Game instance;

	bool firstUpdate = true;

	public Image Splash;
	public Image Tittle1;
	public Image Tittle2;
	public RectTransform Content;
	public ScrollRect Scroll;
	public GameObject TextItem;
	public GameObject SelectItem;
	public GameObject WaitItem;
	public GameObject FinalItem;
	public CanvasGroup ScrollBar;
	public AudioSource Music;
	public AudioSource MessageSound;
	public AudioSource ButtonSound;
	public Button OpenSettings;
	public Button CloseSettings;
	public CanvasGroup Settings;
	public Button MusicButton;
	public Button SoundButton;
	public Trail TrailItem;
	public GameObject ComicsItem;

	Image musicOnImage;
	Image musicOffImage;
	Image soundOnImage;
	Image soundOffImage;

	RectTransform splashTransform;
	internal RectTransform tittleTransform1;
	internal RectTransform tittleTransform2;
	RectTransform canvasTransform;
	AudioSource musicObject;
	AudioSource buttonSoundObject;
	AudioSource messageSoundObject;

	/// <summary>
	/// The first Block in the data file; a fresh save starts its history with this GUID.
	/// </summary>
	Guid mainBlock = Guid.Empty;
	SortedList<Guid, Block> blocks = new SortedList<Guid, Block>();
	SortedList<string, string> localization = new SortedList<string, string>();

	/// <summary>
	/// Persisted progress: History lists visited block GUIDs, CurrentIndex is the next item to
	/// reveal in the last block, and Time is the reference moment for delays.
	/// </summary>
	PlayerData player = new PlayerData();
	List<GameItem> items = new List<GameItem>();
	Block currentBlock;
	/// <summary>
	/// Wait state of the last item as of the previous step; when it goes from waiting to not
	/// waiting, player.Time restarts at the current time.
	/// </summary>
	bool isWait;

	/// <summary>
	/// Starts at 10 so no height animation runs until UpdateGui(true) sets it to 0.
	/// </summary>
	float contentSizeTicks = 10;
	float scrollFrom;
	float scrollTo;
	float scrollTicks;
	float scrollBarTicks;
	float contentSizeFrom;
	float contentSizeTo;
	/// <summary>
	/// GUI objects of rewound items, kept until the content-height animation finishes.
	/// </summary>
	List<GameObject> removeContent;
	float settingsTicks;

	float width;
	float height;

	bool showComics;

	List<Trail> trails = new List<Trail>();

	public static Game Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Re-reads the canvas size and scales the splash to cover it at a 2048:1151 ratio. Example: on
	/// a 1000x800 canvas the width-fit height of 562 is too short, so it becomes 1423x800. It then
	/// restacks all items from the 400 baseline.
	/// </summary>
	void UpdateGui(bool soft)
	{
		// Measured before width and height change, so the hard path can shift the scroll by the
		// change in overflow.
		float oldOverflow = Content.sizeDelta.y - height;

		width = canvasTransform.rect.width;
		height = canvasTransform.rect.height;

		splashTransform.sizeDelta = new Vector2(width, width * 1151 / 2048);
		if (splashTransform.sizeDelta.y < height)
		{
			splashTransform.sizeDelta = new Vector2(height * 2048 / 1151, height);
		}

		float totalHeight = 400;
		foreach (GameItem item in items)
		{
			item.GuiItem.UpdateGui();
			item.GuiItem.Y = -totalHeight + topIndent;
			totalHeight = totalHeight + item.GuiItem.Height;
		}

		if (soft == false)
		{
			Content.sizeDelta = new Vector2(Content.sizeDelta.x, totalHeight);
			float overflow = Content.sizeDelta.y - height;
			Content.anchoredPosition3D = new Vector3(Content.anchoredPosition3D.x, Mathf.Max(Content.anchoredPosition3D.y + (overflow - oldOverflow), 0), Content.anchoredPosition3D.z);
		}
		else
		{
			// The soft path animates the height down from 2048 units above the target in
			// Update(float).
			contentSizeFrom = totalHeight + 2048;
			contentSizeTo = totalHeight;
			contentSizeTicks = 0;
		}

		// Trails are dropped because their positions depend on the old layout.
		for (int i = 0; i < trails.Count; i++)
		{
			Destroy(trails[i].gameObject);
		}
		trails.Clear();
	}

	/// <summary>
	/// Returns null and adds nothing when the item has no Template. Otherwise the item goes at the
	/// current content bottom and the content grows by its height. The first item resets the height
	/// to the 400 baseline that UpdateGui also uses.
	/// </summary>
	GameItem AddBlock(BlockItem block, DateTime time)
	{
		if (block.Template != null)
		{
			GameItem item = new GameItem(block, time);

			if (items.Count == 0)
			{
				Content.sizeDelta = new Vector2(Content.sizeDelta.x, 400);
			}
			item.GuiItem.Y = -Content.sizeDelta.y + topIndent;
			Content.sizeDelta = new Vector2(Content.sizeDelta.x, Content.sizeDelta.y + item.GuiItem.Height);
			items.Add(item);
			return item;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Every trail is deactivated, and those reporting IsRemove are destroyed; i-- keeps the index
	/// valid after RemoveAt.
	/// </summary>
	void DeactiveTrails()
	{
		for (int i = 0; i < trails.Count; i++)
		{
			trails[i].IsActive = false;
			if (trails[i].IsRemove)
			{
				Destroy(trails[i].gameObject);
				trails.RemoveAt(i);
				i--;
			}
		}
	}

	void AddTrail()
	{
		DeactiveTrails();

		Trail item = Instantiate(TrailItem);
		// Records the item slot the trail stands in for, so Update(float) can avoid adding a
		// second trail for the same slot.
		item.TrailIndex = items.Count;
		item.transform.SetParent(Content, false);
		item.rectTransform.anchoredPosition3D = new Vector3(item.rectTransform.anchoredPosition3D.x, -Content.sizeDelta.y + topIndent, item.rectTransform.anchoredPosition3D.z);
		trails.Add(item);
	}

	void Start()
	{
		canvasTransform = GetComponent<RectTransform>();
		splashTransform = Splash.GetComponent<RectTransform>();
		tittleTransform1 = Tittle1.GetComponent<RectTransform>();
		tittleTransform2 = Tittle2.GetComponent<RectTransform>();

		OpenSettings.onClick.AddListener(OnOpenCloseSettings);
		CloseSettings.onClick.AddListener(OnOpenCloseSettings);
		MusicButton.onClick.AddListener(OnMusicClick);
		SoundButton.onClick.AddListener(OnSoundClick);
		musicOnImage = MusicButton.transform.Find("On").GetComponent<Image>();
		musicOffImage = MusicButton.transform.Find("Off").GetComponent<Image>();
		soundOnImage = SoundButton.transform.Find("On").GetComponent<Image>();
		soundOffImage = SoundButton.transform.Find("Off").GetComponent<Image>();

		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;

		instance = this;

		// Layout runs before Load so width and height are known when Load scrolls to the bottom.
		UpdateGui(false);
		Load();

		Splash.color = new Color(0, 0, 0, 1);
		Tittle2.color = Tittle1.color = new Color(1, 1, 1, 0);

		// For a new save, which Load marks through showComics, music and comics start and the
		// delay's first argument rises from 1 to 1 + 30.
		GameAction = new Delay(1, new FadeOutBlack());
		if (showComics)
		{
			PlayMusic();
			ShowComics();
			GameAction = new Delay(1 + 30, new FadeOutBlack());
		}
	}

	void OnOpenCloseSettings()
	{
		// blocksRaycasts doubles as the open flag that Update reads to fade the panel.
		Settings.blocksRaycasts = !Settings.blocksRaycasts;
		PlayButtonSound();
	}

	void OnMusicClick()
	{
		player.IsMusicEnabled = !player.IsMusicEnabled;
		Save();
		PlayButtonSound();
	}

	void OnSoundClick()
	{
		player.IsSoundEnabled = !player.IsSoundEnabled;
		Save();
		PlayButtonSound();
	}

	void Update()
	{
		Trail.trailTicks += Time.deltaTime;

		if (width != canvasTransform.rect.width || height != canvasTransform.rect.height)
		{
			UpdateGui(false);
		}

		if (GameAction != null)
		{
			GameAction.Update(Time.deltaTime);
		}

		// Items lying wholly below 0 or above height in world y are deactivated.
		foreach (GameItem item in items)
		{
			float pos = item.GuiItem.rectTransform.position.y;
			if (pos + item.GuiItem.Height < 0 || pos > height)
			{
				item.GuiItem.gameObject.SetActive(false);
			}
			else
			{
				item.GuiItem.gameObject.SetActive(true);
			}
		}

		if (Settings.blocksRaycasts)
		{
			// Changing by 2 per second makes the fade last half a second, eased by Serp2.
			settingsTicks = Mathf.Min(1, settingsTicks + Time.deltaTime * 2);
		}
		else
		{
			settingsTicks = Mathf.Max(0, settingsTicks - Time.deltaTime * 2);
		}
		Settings.alpha = Utils.Serp2(settingsTicks);

		// Mute state is reapplied every frame, so audio objects created later still follow the
		// setting.
		if (player.IsMusicEnabled)
		{
			musicOnImage.color = new Color(musicOnImage.color.r, musicOnImage.color.g, musicOnImage.color.b, 1);
			musicOffImage.color = new Color(musicOffImage.color.r, musicOffImage.color.g, musicOffImage.color.b, 0);
			if (musicObject != null)
			{
				musicObject.mute = false;
			}
		}
		else
		{
			musicOnImage.color = new Color(musicOnImage.color.r, musicOnImage.color.g, musicOnImage.color.b, 0);
			musicOffImage.color = new Color(musicOffImage.color.r, musicOffImage.color.g, musicOffImage.color.b, 1);
			if (musicObject != null)
			{
				musicObject.mute = true;
			}
		}

		if (player.IsSoundEnabled)
		{
			soundOnImage.color = new Color(soundOnImage.color.r, soundOnImage.color.g, soundOnImage.color.b, 1);
			soundOffImage.color = new Color(soundOffImage.color.r, soundOffImage.color.g, soundOffImage.color.b, 0);
			if (buttonSoundObject != null)
			{
				buttonSoundObject.mute = false;
			}
			if (messageSoundObject != null)
			{
				messageSoundObject.mute = false;
			}
		}
		else
		{
			soundOnImage.color = new Color(soundOnImage.color.r, soundOnImage.color.g, soundOnImage.color.b, 0);
			soundOffImage.color = new Color(soundOffImage.color.r, soundOffImage.color.g, soundOffImage.color.b, 1);
			if (buttonSoundObject != null)
			{
				buttonSoundObject.mute = true;
			}
			if (messageSoundObject != null)
			{
				messageSoundObject.mute = true;
			}
		}
	}

	void Load()
	{
		Stream textStream = new MemoryStream(Resources.Load<TextAsset>("data_localization").bytes, false);
		StreamReader textStreamReader = new StreamReader(textStream);
		// Column 0 of each line is the id and column 2 is the text kept. Lines with an empty id or
		// fewer than three columns add nothing, and a repeated id throws from SortedList.Add.
		int langIndex = 2;
		while (!textStreamReader.EndOfStream)
		{
			string line = textStreamReader.ReadLine();

			string name = string.Empty;
			int index = 0;

			while (line.Length > 0)
			{
				string word;
				int delimiterIndex = line.IndexOf('\t');
				if (delimiterIndex >= 0)
				{
					word = line.Substring(0, delimiterIndex);
					line = line.Substring(delimiterIndex + 1);
				}
				else
				{
					word = line;
					line = string.Empty;
				}

				if (index == 0)
				{
					name = word;
				}
				else if (index == langIndex)
				{
					if (name.Length > 0)
					{
						localization.Add(name, word);
					}
					break;
				}

				index++;
			}
		}
		textStreamReader.Close();
		textStream.Close();

		XmlReader xml = XmlReader.Create(new MemoryStream(Resources.Load<TextAsset>("data").bytes));
		while (xml.Read())
		{
			if (xml.NodeType == XmlNodeType.Element && xml.Name == "Block")
			{
				Block block = new Block();
				Guid guid = block.Load(xml);
				if (mainBlock == Guid.Empty)
				{
					mainBlock = guid;
				}
				// A repeated block GUID throws here.
				blocks.Add(guid, block);
			}
		}
		xml.Close();

		try
		{
			BinaryFormatter bf = new BinaryFormatter();
			using FileStream fileStream = File.Open(Application.persistentDataPath + "/save.dat", FileMode.Open);
			player = (PlayerData)bf.Deserialize(fileStream);
			fileStream.Close();
		}
		catch
		{
			player.History.Clear();
			player.History.Add(mainBlock);
			player.Time = DateTime.UtcNow + TimeSpan.FromDays(1000);
			player.CurrentIndex = 0;

			showComics = true;
		}

		// Replays every visited block except the last. A final Select item is marked with the
		// branch taken: Select1 if Block1 equals the next history entry, otherwise Select2.
		for (int i = 0; i < player.History.Count - 1; i++)
		{
			Block block = blocks[player.History[i]];
			for (int j = 0; j < block.Count; j++)
			{
				GameItem item = AddBlock(block[j], DateTime.MinValue);
				if (j == block.Count - 1 && item != null)
				{
					SelectItem selectItem = item.GuiItem as SelectItem;
					if (selectItem != null)
					{
						if (block[j].Block1 == player.History[i + 1])
						{
							selectItem.Select1();
						}
						else
						{
							selectItem.Select2();
						}
					}
				}
			}
		}

		// The last block is replayed only up to CurrentIndex, stamped with the saved Time.
		currentBlock = blocks[player.History[player.History.Count - 1]];
		for (int i = 0; i < player.CurrentIndex; i++)
		{
			AddBlock(currentBlock[i], player.Time);
		}

		ScrollToItem(-1);
	}

	/// <summary>
	/// An out-of-range index jumps to the content bottom. Otherwise the item's lower edge is
	/// aligned with the view bottom: topIndent 200, Y -600, height 100 and view 800 give 200 + 600
	/// + 100 - 800 = 100. Any running scroll animation is cancelled.
	/// </summary>
	void ScrollToItem(int scrollToItem)
	{
		if (scrollToItem < 0 || scrollToItem >= items.Count)
		{
			Content.anchoredPosition3D = new Vector3(Content.anchoredPosition3D.x, Mathf.Max(Content.sizeDelta.y - height, 0), Content.anchoredPosition3D.z);
		}
		else
		{
			Content.anchoredPosition3D = new Vector3(Content.anchoredPosition3D.x, Mathf.Max(topIndent - items[scrollToItem].GuiItem.Y + items[scrollToItem].GuiItem.Height - height, 0), Content.anchoredPosition3D.z);
		}

		scrollFrom = scrollTo = -1;
		scrollTicks = 1;
	}

	void Save()
	{
		BinaryFormatter bf = new BinaryFormatter();
		string path = Application.persistentDataPath + "/save.dat";
		FileStream file = File.Create(path);
		bf.Serialize(file, player);
		file.Close();
	}

	/// <summary>
	/// Returns an empty string for an unknown id.
	/// </summary>
	public string GetLocalizationString(string id)
	{
		string text;
		if (localization.TryGetValue(id, out text))
		{
			return text;
		}
		return string.Empty;
	}

	public void Select(BlockItem item, Guid guid)
	{
		PlayButtonSound();

		// After the story ends, picking an earlier option rewinds it. Example: history [A,B,C] and
		// a choice in A's item. B's Select pops one entry, the extra pop removes B, and adding the
		// new GUID gives [A,new].
		if (IsEnd)
		{
			int index = -1;
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].BlockItem == item)
				{
					index = i;
					break;
				}
			}

			removeContent = new List<GameObject>();

			if (index >= 0)
			{
				for (int i = items.Count - 1; i >= index + 1; i--)
				{
					if (items[i].BlockItem.Type == BlockItemType.Select)
					{
						player.History.RemoveAt(player.History.Count - 1);
					}
					removeContent.Add(items[i].GuiItem.gameObject);
					items.RemoveAt(i);
				}
				player.History.RemoveAt(player.History.Count - 1);
			}

			player.Time = DateTime.UtcNow;

			// Removed GUI objects are destroyed only when the soft height animation completes.
			UpdateGui(true);
		}

		player.History.Add(guid);
		currentBlock = blocks[guid];

		player.CurrentIndex = 0;
		player.ScrollToItem = -1;

		Save();
	}

	public void Update(float span)
	{
		// Prevents a future Time, such as a new save's, from postponing the next message.
		if (player.Time > DateTime.UtcNow)
		{
			player.Time = DateTime.UtcNow;
		}

		// Fast scrolling shows the scrollbar and resets ScrollToItem to -1. Otherwise movement
		// stops and the position is rounded to a whole unit.
		if (Scroll.velocity.y >= 5 || Scroll.velocity.y <= -5)
		{
			scrollTicks = 1;
			scrollBarTicks = Mathf.Min(1, scrollBarTicks + span * 2);
			player.ScrollToItem = -1;
		}
		else
		{
			Scroll.StopMovement();
			scrollBarTicks = Mathf.Max(0, scrollBarTicks - span * 2);
			Content.anchoredPosition3D = new Vector3(Content.anchoredPosition3D.x, Mathf.Round(Content.anchoredPosition3D.y), Content.anchoredPosition3D.z);
		}
		ScrollBar.alpha = Utils.Serp2(scrollBarTicks) * 0.5f;

		// The scroll animation lasts half a second, eased by Serp2.
		if (scrollTicks < 1)
		{
			scrollTicks += span * 2;
			if (scrollTicks >= 1)
			{
				Content.anchoredPosition3D = new Vector3(Content.anchoredPosition3D.x, scrollTo, Content.anchoredPosition3D.z);
			}
			else
			{
				Content.anchoredPosition3D = new Vector3(Content.anchoredPosition3D.x, Utils.Serp2(scrollFrom, scrollTo, scrollTicks), Content.anchoredPosition3D.z);
			}
		}

		if (contentSizeTicks < 1)
		{
			contentSizeTicks += span * 2;
			if (contentSizeTicks >= 1)
			{
				Content.sizeDelta = new Vector2(Content.sizeDelta.x, contentSizeTo);

				if (removeContent != null)
				{
					foreach (GameObject obj in removeContent)
					{
						Destroy(obj);
					}
					removeContent = null;
				}
			}
			else
			{
				Content.sizeDelta = new Vector2(Content.sizeDelta.x, Utils.Serp2(contentSizeFrom, contentSizeTo, contentSizeTicks));
			}
		}

		DateTime now = DateTime.UtcNow;

		GameItem current = null;
		if (items.Count > 0)
		{
			current = items[items.Count - 1];
			if (isWait && !current.GuiItem.IsWait)
			{
				player.Time = now;
			}
			isWait = current.GuiItem.IsWait;
		}

		bool addTrail = false;

		// Both branches break, so each call reveals at most one item. It only proceeds when there
		// is no item yet, or when the last item's ShowTime has passed and it is not waiting.
		while ((current == null || (now >= player.Time + current.BlockItem.ShowTime && !isWait)) && player.CurrentIndex < currentBlock.Count)
		{
			var nextBlock = currentBlock[player.CurrentIndex];
			// Due time is Time plus Delay plus the current item's ShowTime, plus one second for a
			// block's first item. Example: 3 s delay, 2 s show time and index 0 give Time + 6 s.
			var delay = player.Time + nextBlock.Delay;

			if (player.CurrentIndex == 0)
			{
				delay += TimeSpan.FromSeconds(1);
			}

			if (current != null)
			{
				delay += current.BlockItem.ShowTime;
			}
			if (now >= delay)
			{
				// A Wait item keeps Time at its due moment rather than now, so time spent past
				// that moment counts toward the next delays.
				if (nextBlock.Type == BlockItemType.Wait)
				{
					player.Time = delay;
				}
				else
				{
					player.Time = now;
				}

				GameItem item = AddBlock(nextBlock, player.Time);
				if (item != null)
				{
					current = item;
					current.GuiItem.BeginAnimation();
					isWait = current.GuiItem.IsWait;

					// The first call adds restored items silently.
					if (firstUpdate == false)
					{
						PlayNewMessageSound();
					}

					if (player.ScrollToItem < 0)
					{
						scrollFrom = Content.anchoredPosition3D.y;
						scrollTo = Mathf.Max(Content.sizeDelta.y - height, 0);
						if (scrollFrom != scrollTo)
						{
							scrollTicks = 0;
						}
					}

					DeactiveTrails();
				}

				// The index advances even when AddBlock returned null for a template-less item.
				player.CurrentIndex += 1;
				break;
			}
			else
			{
				// A Text item that is not yet due gets a trail marking where it will appear.
				if (nextBlock.Type == BlockItemType.Text)
				{
					addTrail = true;
				}
				break;
			}
		}

		firstUpdate = false;

		if (addTrail)
		{
			if (items.Count > 0)
			{
				if (trails.Count == 0 || trails[trails.Count - 1].TrailIndex != items.Count)
				{
					AddTrail();
				}
			}
		}
		else
		{
			DeactiveTrails();
		}
	}

	public bool IsEnd
	{
		get
		{
			// True when the last shown item has type Unknown.
			return items.Count > 0 && items[items.Count - 1].BlockItem.Type == BlockItemType.Unknown;
		}
	}

	/// <summary>
	/// The audio object is instantiated on first use and reused afterwards.
	/// </summary>
	public void PlayButtonSound()
	{
		if (buttonSoundObject == null)
		{
			buttonSoundObject = Instantiate(ButtonSound).GetComponent<AudioSource>();
		}
		buttonSoundObject.Play();
	}

	public void PlayNewMessageSound()
	{
		if (messageSoundObject == null)
		{
			messageSoundObject = Instantiate(MessageSound).GetComponent<AudioSource>();
		}
		messageSoundObject.Play();
	}

	public void PlayMusic()
	{
		if (musicObject == null)
		{
			musicObject = Instantiate(Music).GetComponent<AudioSource>();
		}
	}

	public void ShowComics()
	{
		// Only the first call shows the comics; later calls do nothing.
		if (showComics)
		{
			showComics = false;

			var gameObject = Instantiate(ComicsItem);
			gameObject.transform.SetParent(transform, false);
			gameObject.GetComponent<Comics>().CanvasTransform = canvasTransform;
		}
	}

	void ClearNotifications()
	{
		AndroidNotifications.clearAll();
		AndroidNotifications.cancelAll();
	}

	void AddNotification(TimeSpan time)
	{
		string text = "Фернандо Торес снова с Вами!";
		NotificationBuilder builder = new NotificationBuilder(0, Application.productName, text);
		builder.setSmallIcon("ic_stat_small");
		builder.setAutoCancel(true);
		builder.setDelay(time);
		builder.setTicker(text);
		builder.setDefaults(3);
		AndroidNotifications.scheduleNotification(builder.build());
	}

	/// <summary>
	/// Notifications are cleared on every focus change; losing focus also saves and schedules the
	/// next one.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		ClearNotifications();

		if (focus)
		{
		}
		else
		{
			Save();

			// Starts from the time left until Time plus the last item's ShowTime.
			TimeSpan timeOffset = player.Time - DateTime.UtcNow;

			if (items.Count > 0)
			{
				timeOffset += items[items.Count - 1].BlockItem.ShowTime;
			}

			// Only after a Wait item does it walk forward, adding Delay and ShowTime, until a Text
			// or Unknown item gives the notification delay.
			if (currentBlock != null && player.CurrentIndex >= 1 && player.CurrentIndex <= currentBlock.Count &&
				currentBlock[player.CurrentIndex - 1].Type == BlockItemType.Wait)
			{
				for (int i = player.CurrentIndex; i < currentBlock.Count; i++)
				{
					BlockItem nextBlock = currentBlock[i];
					timeOffset += nextBlock.Delay;
					if (i == 0)
					{
						timeOffset += TimeSpan.FromSeconds(1);
					}
					if (nextBlock.Type == BlockItemType.Text || nextBlock.Type == BlockItemType.Unknown)
					{
						AddNotification(timeOffset);
						break;
					}
					else
					{
						timeOffset += nextBlock.ShowTime;
					}
				}
			}
		}
	}

	public GameAction GameAction;
}

/// <summary>
/// Easing helpers; results at s exactly 0 or 1 are the exact endpoints.
/// </summary>
public class Utils
{
	public static float Lerp(float t1, float t2, float s)
	{
		return t1 + s * (t2 - t1);
	}

	public static float Serp(float t1, float t2, float s)
	{
		if (s == 1)
		{
			return t2;
		}
		if (s == 0)
		{
			return t1;
		}

		// Quarter-sine ease-out: Serp(0.5) is about 0.707.
		return t1 + Mathf.Sin(s * Mathf.PI / 2.0f) * (t2 - t1);
	}

	public static float SerpInv(float t1, float t2, float s)
	{
		// Ease-in mirror of Serp: SerpInv(0.5) is about 0.293.
		return Serp(t2, t1, 1.0f - s);
	}

	public static float Serp2(float t1, float t2, float s)
	{
		if (s == 1)
		{
			return t2;
		}
		if (s == 0)
		{
			return t1;
		}

		// Half-sine ease in and out: s 0.25 gives about 0.146 and s 0.5 gives 0.5.
		return t1 + (Mathf.Sin(s * Mathf.PI - Mathf.PI / 2.0f) + 1) / 2 * (t2 - t1);
	}

	public static float Lerp(float t)
	{
		return Lerp(0, 1, t);
	}

	public static float Serp(float t)
	{
		return Serp(0, 1, t);
	}

	public static float SerpInv(float t)
	{
		return SerpInv(0, 1, t);
	}

	public static float Serp2(float t)
	{
		return Serp2(0, 1, t);
	}
}
