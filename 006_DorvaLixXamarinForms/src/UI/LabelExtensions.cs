/*
 * Rewrites a label's plain text as FormattedText. Each space-separated word starting with tel:, in
 * any case, becomes a blue span without the prefix, and the other words are grouped into plain
 * spans. Blank text leaves the label untouched.
 */
using System;
using System.Text;
using DorvaLix.Core;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
	public static class LabelExtensions
	{
		public static void UpdateText( this Label label )
		{
			if( string.IsNullOrWhiteSpace( label.Text ) )
			{
				return;
			}

			// Splits on single spaces only, so other whitespace stays inside words.
			string[] words = label.Text.Split( ' ' );

			label.Text = string.Empty;
			label.FormattedText = new FormattedString();

			var builder = new StringBuilder();

			foreach( string word in words )
			{
				if( word.StartsWith( "tel:", StringComparison.OrdinalIgnoreCase ) )
				{
					if( builder.Length > 0 )
					{
						builder.Append( ' ' );
					}

					// This span is added even when the builder is empty, so text that starts with
					// tel:, or two adjacent tel: words, produce an empty plain span.
					label.FormattedText.Spans.Add( new Span { Text = builder.ToString() } );
					builder.Clear();

					// E.g. "tel:555" shows "555"; the next ordinary word is given a leading space.
					label.FormattedText.Spans.Add( new Span { ForegroundColor = Color.Blue, Text = word.Substring( 4 ) } );
				}
				else
				{
					if( builder.Length == 0 && label.FormattedText.Spans.Count > 0 )
					{
						builder.Append( ' ' ).Append( word );
					}
					else
					{
						builder.AppendToken( word, ' ' );
					}
				}
			}

			// Flushes the words that follow the last tel: word.
			if( builder.Length > 0 )
			{
				label.FormattedText.Spans.Add( new Span { Text = builder.ToString() } );
			}
		}
	}
}
