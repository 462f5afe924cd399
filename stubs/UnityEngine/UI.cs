// Stand-in for Unity's UI (UnityEngine.UI): a text's and an image's changes are printed as the screen's display.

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
				gameObject.Display(value);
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
				gameObject.Display(value == null ? "" : value.name);
			}
		}
	}
}
