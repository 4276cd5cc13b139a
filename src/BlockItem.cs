/*
 * Parses one story entry from the attributes of the XML element the reader is on: text attributes
 * go through the game's localization lookup, block references become Guids, and Time is read as
 * whole minutes. The parsed Type then selects this entry's timing values (Delay, ShowTime) and the
 * prefab template that displays it.
 */
using System;
using System.Xml;

public class BlockItem
{
	public BlockItem ()
	{

	}

	public BlockItemType Type {
		get;
		private set;
	}

	public string Text {
		get;
		private set;
	}

	public string Text1 {
		get;
		private set;
	}

	public string Text2 {
		get;
		private set;
	}

	public Guid Block1 {
		get;
		private set;
	}

	public Guid Block2 {
		get;
		private set;
	}

	public void Load (XmlReader xml)
	{
		// Attributes are visited by index. Unknown attribute names and unrecognised Type values
		// are skipped, so Type keeps whatever value it already had.
		for (int i = 0; i < xml.AttributeCount; i ++) {
			xml.MoveToAttribute (i);
			switch (xml.Name) {
			case "Type":
				switch (xml.Value) {
				case "Text": this.Type = BlockItemType.Text; break;
				case "Select": this.Type = BlockItemType.Select; break;
				case "Wait": this.Type = BlockItemType.Wait; break;
				}
				break;
			case "Text": this.Text = Game.Instance.GetLocalizationString (xml.Value); break;
			case "Select1": this.Text1 = Game.Instance.GetLocalizationString (xml.Value); break;
			case "Select2": this.Text2 = Game.Instance.GetLocalizationString (xml.Value); break;
			// The Guid constructor throws on text that is not a valid Guid, which aborts the rest
			// of the load.
			case "Block1": this.Block1 = new Guid (xml.Value); break;
			case "Block2": this.Block2 = new Guid (xml.Value); break;
			case "Time":
				int a;
				// A Time value that is not an integer is ignored, so the wait stays at its
				// previous value, which starts at zero minutes.
				if (int.TryParse (xml.Value, out a)) {
					time = TimeSpan.FromMinutes (a);
				}
				break;
			}
		}
	}

	private TimeSpan time = TimeSpan.FromMinutes (0);

	/// <summary>
	/// 以前の項目からの遅延
	/// </summary>
	public TimeSpan Delay {
		get {
			switch (Type) {
			case BlockItemType.Select:
				return TimeSpan.FromSeconds (1.0);
			case BlockItemType.Wait:
				return TimeSpan.FromSeconds (1.0);
			case BlockItemType.Unknown:
				return TimeSpan.FromSeconds (3.0);
			default:
				// Text entries wait one second per 25 characters; for example, 50 characters give
				// 2 seconds. This reads Text, so a Text attribute must have been loaded.
				return TimeSpan.FromSeconds (Text.Length / 25f);
			}
		}
	}

	/// <summary>
	/// 新しい項目が表示される直前の表示時間
	/// </summary>
	public TimeSpan ShowTime {
		get {
			switch (Type) {
			case BlockItemType.Select:
				return TimeSpan.FromSeconds (0.5);
			case BlockItemType.Wait:
				// Wait entries hold for the Time attribute, for example Time="3" gives three
				// minutes.
				return time;
			case BlockItemType.Unknown:
				return TimeSpan.FromSeconds (0.0);
			default:
				// One second per 43 characters, with a floor of half a second. For example, 86
				// characters give 2 s, and 10 characters give 0.23 s, which is raised to 0.5 s.
				return TimeSpan.FromSeconds (UnityEngine.Mathf.Max (Text.Length / 43.0f, 0.5f));
			}
		}
	}

	public UnityEngine.GameObject Template {
		get {
			switch (Type) {
			case BlockItemType.Text:
				return Game.Instance.TextItem;
			case BlockItemType.Select:
				return Game.Instance.SelectItem;
			case BlockItemType.Wait:
				return Game.Instance.WaitItem;
			case BlockItemType.Unknown:
				return Game.Instance.FinalItem;
			default:
				// Only the four listed types have a template; any other value yields null.
				return null;
			}
		}
	}
}
