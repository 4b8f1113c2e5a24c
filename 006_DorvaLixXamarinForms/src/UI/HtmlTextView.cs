/*
 * Renders an HTML string as a vertical stack of Xamarin.Forms views. Setting Html or
 * BlockElementOverrides, or a binding-context change, runs ParseHtml. ParseHtml clears the stack,
 * parses the markup with HtmlDocument and walks the tree through ProcessElement: images become
 * Image views, inline-only elements become Labels built with CreateLabel, CreateSpan and
 * PostProcessElement, and block elements are only descended into. The views are collected in
 * _children, raised one by one through ElementProcessed, and then added. TextColor,
 * ShowEmptyElements and BaseUrl trigger no reparse and take effect from the next parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DorvaLix.Document.Html;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace DorvaLix.Xamarin.Forms.UI
{
	public class HtmlTextView : StackLayout
	{
		public static readonly BindableProperty HtmlProperty = BindableProperty.Create( "Html", typeof( string ), typeof( HtmlTextView ), "",
		                                                                                propertyChanged: ( b, o, n ) => ( (HtmlTextView) b ).ParseHtml() );

		public static readonly BindableProperty TextColorProperty = BindableProperty.Create( "TextColor", typeof( Color ), typeof( HtmlTextView ), Color.Default );
		public static readonly BindableProperty ShowEmptyElementsProperty = BindableProperty.Create( "ShowEmptyElements", typeof( bool ), typeof( HtmlTextView ), true );

		public static readonly BindableProperty BaseUrlProperty =
			BindableProperty.Create( "BaseUrl", typeof( string ), typeof( HtmlTextView ), "" );

		/// <summary>
		/// A comma-separated list that ParseHtml splits and passes to HtmlDocument.Load; a null
		/// value is passed on as null.
		/// </summary>
		public static readonly BindableProperty BlockElementOverridesProperty = BindableProperty.Create(
		                                                                                                "BlockElementOverrides", typeof( string ),
		                                                                                                typeof( HtmlTextView ),
		                                                                                                propertyChanged: ( s, o, n ) =>
		                                                                                                                 {
			                                                                                                                 ( (HtmlTextView) s ).ParseHtml();
		                                                                                                                 } );

		/// <summary>
		/// Non-null only while ParseHtml runs. The Process methods add to it, so they depend on
		/// being called from inside a parse.
		/// </summary>
		private List<View> _children;

		public HtmlTextView()
		{
			TextColor         = Color.Default;
			ShowEmptyElements = true;
		}

		public string Html
		{
			get { return (string) GetValue( HtmlProperty ); }
			set { SetValue( HtmlProperty, value ); }
		}

		public Color TextColor
		{
			get { return (Color) GetValue( TextColorProperty ); }
			set { SetValue( TextColorProperty, value ); }
		}

		public bool ShowEmptyElements
		{
			get { return (bool) GetValue( ShowEmptyElementsProperty ); }
			set { SetValue( ShowEmptyElementsProperty, value ); }
		}

		public string BaseUrl
		{
			get { return (string) GetValue( BaseUrlProperty ); }
			set { SetValue( BaseUrlProperty, value ); }
		}

		public string BlockElementOverrides
		{
			get { return (string) GetValue( BlockElementOverridesProperty ); }
			set { SetValue( BlockElementOverridesProperty, value ); }
		}

		public event EventHandler<ElementProcessedEventArgs> ElementProcessed;

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Zero spacing removes the gap the StackLayout would otherwise put between the
			// generated views.
			Spacing = 0;

			ParseHtml();
		}

		protected virtual void ParseHtml()
		{
			// Clearing first means a null or whitespace Html leaves the view empty instead of
			// keeping the previous content.
			Children.Clear();

			if( string.IsNullOrWhiteSpace( Html ) )
			{
				return;
			}

			_children = new List<View>();
			HtmlDocument document = HtmlDocument.Load( Html, BlockElementOverrides?.Split( ',' ) );

			foreach( var n in document.Nodes )
			{
				ProcessElement( n );
			}

			// Handlers see each view before it joins Children, so they can change it before
			// layout.
			foreach( var c in _children )
			{
				ElementProcessed?.Invoke( this, new ElementProcessedEventArgs( c ) );
				Children.Add( c );
			}

			_children = null;
		}

		/// <summary>
		/// Images and inline-only elements produce views. A block container yields no view of its
		/// own; only its descendants do.
		/// </summary>
		protected virtual void ProcessElement( HtmlElement element )
		{
			if( element is HtmlImageElement image )
			{
				// An image with a blank src is dropped and produces no view.
				if( !string.IsNullOrWhiteSpace( image.Src ) )
				{
					var source = new Image { Aspect = Aspect.AspectFit };

					if( image.Src.StartsWith( "data" ) )
					{
						// For a src shaped like data:image/png;base64,XXXX, decoding starts after
						// the first comma. Without a comma IndexOf gives -1, so index is 0 and the
						// whole src is decoded; invalid base64 throws out of ParseHtml.
						int    index = image.Src.IndexOf( ',' ) + 1;
						byte[] data  = Convert.FromBase64String( image.Src.Substring( index ) );

						// The factory builds a fresh MemoryStream over the same bytes on each
						// call, so the image can be loaded more than once.
						source.Source = ImageSource.FromStream( () => new MemoryStream( data ) );
					}
					else
					{
						// A relative src is joined onto BaseUrl, as links are.
						source.Source = ImageSource.FromUri( GetUri( image.Src ) );
					}

					_children.Add( source );
				}

				return;
			}

			if( !element.ContainsBlock )
			{
				ProcessInlineElement( element );

				return;
			}

			foreach( var n in element.Nodes )
			{
				ProcessElement( n );
			}
		}

		/// <summary>
		/// With parent null, the element gets its own Label, which is added to _children. With a
		/// parent, spans are appended to that Label instead, which is how nested inline markup
		/// flows into one Label.
		/// </summary>
		protected void ProcessInlineElement( HtmlElement element, Label parent = null )
		{
			Label label = parent ?? CreateLabel( element );
			string     text  = element.InnerText;

			// Plain text on a top-level element goes into Text, and the method returns once the
			// Label has been placed below.
			if( text != null && parent == null )
			{
				label.Text = text;
			}

			// A list item becomes a horizontal row: a non-wrapping number label with a 5-unit
			// right margin, followed by the item's label.
			if( element is HtmlListItemElement listItem )
			{
				var outside = new StackLayout
				              {
					              Orientation       = StackOrientation.Horizontal,
					              HorizontalOptions = new LayoutOptions( LayoutAlignment.Start, true ),
					              Spacing           = 0,
					              StyleClass        = new[] { "html_li" }
				              };

				_children.Add( outside );

				outside.Children.Add( new Label
				                      {
					                      Text              = listItem.NumberAsString,
					                      HorizontalOptions = new LayoutOptions( LayoutAlignment.Start, true ),
					                      Margin            = new Thickness( 0, 0, 5, 0 ),
					                      LineBreakMode     = LineBreakMode.NoWrap,
					                      StyleClass        = new[] { "html_li_number" }
				                      } );

				label.HorizontalOptions = new LayoutOptions( LayoutAlignment.Start, true );
				label.StyleClass        = new[] { "html_li_text" };

				// In both branches PostProcessElement runs before any spans are added below, so
				// its empty check counts only label.Text at that point.
				PostProcessElement( element, label );

				outside.Children.Add( label );
			}
			else if( parent == null )
			{
				PostProcessElement( element, label );
				_children.Add( label );
			}

			if( text != null && parent == null )
			{
				return;
			}

			// A reused parent label keeps its existing spans; a new label gets an empty
			// FormattedString.
			if( label.FormattedText == null )
			{
				label.FormattedText = new FormattedString();
			}

			// When called with a parent, the element's own text becomes one span styled by its
			// tag. Otherwise each child that has text becomes a span, and a child without text
			// adds no span of its own; its children are processed into the same label instead.
			if( text != null )
			{
				label.FormattedText.Spans.Add( CreateSpan( element ) );
			}
			else
			{
				foreach( HtmlElement node in element.Nodes )
				{
					if( node.InnerText != null )
					{
						label.FormattedText.Spans.Add( CreateSpan( node ) );
					}
					else
					{
						foreach( HtmlElement subNode in node.Nodes )
						{
							ProcessInlineElement( subNode, label );
						}
					}
				}
			}
		}

		/// <summary>
		/// Anchors get a tap handler on the whole label that opens HRef as given. Unlike spans, the
		/// link is not joined with BaseUrl, and a relative or malformed href fails inside the try
		/// and is ignored.
		/// </summary>
		protected virtual void PostProcessElement( HtmlElement element, Label label )
		{
			if( element is HtmlAnchorElement anchor )
			{
				var gesture = new TapGestureRecognizer
				              {
					              CommandParameter = anchor.HRef,
					              Command          = new Command<string>( async url =>
					                                                      {
						                                                      try
						                                                      {
							                                                      await Launcher.OpenAsync( new Uri( url ) );
						                                                      }

						                                                      // ReSharper disable once EmptyGeneralCatchClause
						                                                      catch {}
					                                                      } )
				              };

				label.GestureRecognizers.Add( gesture );
			}

			// With ShowEmptyElements false, a label whose Text and span texts total zero
			// characters is hidden but still stays in the stack.
			if( !ShowEmptyElements )
			{
				int length = ( label.Text ?? string.Empty ).Length;

				if( label.FormattedText != null )
				{
					foreach( Span span in label.FormattedText.Spans )
					{
						length += ( span.Text ?? string.Empty ).Length;
					}
				}

				if( length == 0 )
				{
					label.IsVisible = false;
				}
			}

		}

		/// <summary>
		/// The tag name sets bold, italic, a link or monospace. Inline styles then add colors and
		/// can add more bold or italic, combining with the tag's settings through |=.
		/// </summary>
		protected virtual Span CreateSpan( HtmlElement element )
		{
			var span = new Span
			           {
				           Text = element.InnerText
			           };

			switch( element.Name )
			{
				case "strong":
				case "b":
					span.FontAttributes |= FontAttributes.Bold;
					break;

				case "em":
				case "i":
					span.FontAttributes |= FontAttributes.Italic;
					break;

				case "a":

					if( element is HtmlAnchorElement anchorElement )
					{
						// GetUri runs now, during parsing, so an href it cannot turn into a Uri
						// throws out of ParseHtml rather than at tap time.
						var gesture = new TapGestureRecognizer
						              {
							              CommandParameter = GetUri( anchorElement.HRef ),
							              Command          = new Command<Uri>( async url =>
							                                                   {
								                                                   try
								                                                   {
									                                                   await Launcher.OpenAsync( url );
								                                                   }

								                                                   // ReSharper disable once EmptyGeneralCatchClause
								                                                   catch {}
							                                                   } )
						              };

						span.GestureRecognizers.Add( gesture );
					}

					break;

				case "code":

					// Android gets the monospace family and other platforms get Courier New; pre
					// labels make the same choice.
					switch( Device.RuntimePlatform )
					{
						case Device.Android:
							span.FontFamily = "monospace";
							break;

						default:
							span.FontFamily = "Courier New";
							break;
					}

					break;
			}

			// When Styles exist, both colors are always assigned, and a missing color style yields
			// Color.Default.
			if( element.Styles != null )
			{
				span.ForegroundColor      = ColorFromHtmlStyle( element, "color" );
				span.BackgroundColor      = ColorFromHtmlStyle( element, "background-color" );

				// Only the literal value bold matches; numeric weights such as 700 leave the span
				// unchanged.
				if( element.Styles.TryGetValue( "font-weight", out string fontWeight ) )
				{
					switch( fontWeight ?? string.Empty )
					{
						case "bold":
							span.FontAttributes |= FontAttributes.Bold;
							break;
					}
				}

				if( element.Styles.TryGetValue( "font-style", out string fontStyle ) )
				{
					switch( fontStyle ?? string.Empty )
					{
						case "italic":
						case "oblique":
							span.FontAttributes |= FontAttributes.Italic;
							break;
					}
				}
			}

			return span;
		}

		/// <summary>
		/// E.g. an h2 element whose Level is 2 gets the StyleClass entries Heading2 and html_h2,
		/// and a p gets html_p, so styles can target either one.
		/// </summary>
		protected virtual Label CreateLabel( HtmlElement element )
		{
			var label = new Label
			            {
				            HorizontalOptions = new LayoutOptions( LayoutAlignment.Fill, true ),
				            LineBreakMode     = LineBreakMode.WordWrap,
				            TextColor         = TextColor
			            };

			if( element is HtmlHeadingElement heading )
			{
				label.StyleClass = new[] { $"Heading{heading.Level}", "html_" + element.Name };
			}
			else
			{
				label.StyleClass = new[] { "html_" + element.Name };
			}

			switch( element.Name )
			{
				case "pre":

					switch( Device.RuntimePlatform )
					{
						case Device.Android:
							label.FontFamily = "monospace";
							break;

						default:
							label.FontFamily = "Courier New";
							break;
					}

					break;
			}

			if( element.Styles != null )
			{
				// A color style replaces the TextColor set above; without one TextColor stays.
				if( element.Styles.ContainsKey( "color" ) )
				{
					label.TextColor       = ColorFromHtmlStyle( element, "color" );
				}
				// The background is always assigned when Styles exist; without that style it is
				// Color.Default.
				label.BackgroundColor     = ColorFromHtmlStyle( element, "background-color" );
			}

			return label;
		}

		/// <summary>
		/// Values starting with # go to Color.FromHex. Anything else has its first letter
		/// upper-cased for ColorTypeConverter, so red becomes Red and resolves to the named color.
		/// Failed conversions and missing or blank styles all return Color.Default.
		/// </summary>
		protected virtual Color ColorFromHtmlStyle( HtmlElement element, string styleName )
		{
			if( element.Styles != null &&
				element.Styles.TryGetValue( styleName, out string styleText ) &&
				!string.IsNullOrWhiteSpace( styleText ) )
			{
				if( styleText.StartsWith( "#" ) )
				{
					return Color.FromHex( styleText );
				}

				try
				{
					var converter = new ColorTypeConverter();

					return (Color) converter.ConvertFromInvariantString( $"{char.ToUpper( styleText[ 0 ] )}{styleText.Substring( 1 )}" );
				}
				catch {}
			}

			return Color.Default;
		}

		/// <summary>
		/// Resolves against BaseUrl in three ways: a ~/ path drops the tilde and is appended, a
		/// value starting with http or ftp replaces BaseUrl entirely, and any other value is
		/// appended as is. E.g. a BaseUrl ending in / plus ~/a.png gives .../ followed by /a.png,
		/// and the doubled slash is collapsed below.
		/// </summary>
		protected virtual Uri GetUri( string url )
		{
			var uri = new StringBuilder( BaseUrl );

			if( url.StartsWith( "~/" ) )
			{
				uri.Append( url.Substring( 1 ) );
			}
			else if( url.StartsWith( "http" ) || url.StartsWith( "ftp" ) )
			{
				uri.Clear();
				uri.Append( url );
			}
			else
			{
				uri.Append( url );
			}

			// Doubled slashes are collapsed after the scheme's "://" only.
			int start = uri.ToString().IndexOf( "://" );
			// With no scheme, collapsing starts at index 0 and covers the whole string.
			start = start < 0 ? 0 : start + 3;
			uri.Replace( "//", "/", start, uri.Length - start );

			// The Uri constructor throws on a string it cannot parse, such as a relative result
			// when BaseUrl is empty.
			return new Uri( uri.ToString() );
		}
	}
}
