using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DorvaLix.Xamarin.Forms.Extensions;

[ContentProperty("Text")]
public class TranslateExtension : IMarkupExtension
{
	public string Text { get; set; }

	/// <summary>
	/// Null Text yields an empty string. A missing ResourceManager or an unknown key yields Text
	/// itself.
	/// </summary>
	public object ProvideValue(IServiceProvider serviceProvider)
	{
		if (Text == null)
			return "";

		// If we don't have a resource manage yet then return the text
		if (Config.ResourceManager == null)
			return Text;

		var result = Config.ResourceManager.GetString(Text, Config.Culture);

		return result ?? Text;
	}
}
