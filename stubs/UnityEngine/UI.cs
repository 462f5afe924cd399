// Stand-in for Unity's UI (UnityEngine.UI): a text's changes are printed as the screen's display.
using System;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		string _text = "";
		public Color color { get; set; } = new Color(1, 1, 1, 1);

		public string text
		{
			get => _text;
			set
			{
				if (value == _text) return;
				_text = value;
				if (transform is RectTransform) Console.WriteLine("[" + name + "] " + value);
			}
		}
	}

	public class Image : Behaviour
	{
		Sprite _sprite;
		public Color color { get; set; } = new Color(1, 1, 1, 1);

		public Sprite sprite
		{
			get => _sprite;
			set
			{
				if (value == _sprite) return;
				_sprite = value;
				if (transform is RectTransform) Console.WriteLine("[" + name + "] " + (value == null ? "" : value.name));
			}
		}
	}
}
