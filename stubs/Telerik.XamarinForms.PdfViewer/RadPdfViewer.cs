// Stand-in for Telerik UI for Xamarin's RadPdfViewer (Telerik.XamarinForms.PdfViewer, a paid
// product not served here). A viewer is a renderer, which this host has not: it holds the
// document, counts its pages (the PDF's /Type /Page objects), shows "Page N of M", and its
// previous/next page commands move within them.
using System;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
	public enum LayoutMode { ContinuousScroll }

	public abstract class DocumentSource
	{
		public abstract byte[] Bytes { get; }
	}

	public class ByteArrayDocumentSource : DocumentSource
	{
		readonly byte[] _bytes;

		public ByteArrayDocumentSource(byte[] bytes, bool disposeStream)
		{
			_bytes = bytes ?? throw new ArgumentNullException(nameof(bytes));
		}

		public override byte[] Bytes => _bytes;
	}

	public class RadPdfViewer : ContentView
	{
		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create(nameof(Source), typeof(DocumentSource), typeof(RadPdfViewer), null, propertyChanged: (b, o, n) => ((RadPdfViewer)b).Load());

		readonly Label _page = new Label();

		public RadPdfViewer()
		{
			NavigateToPreviousPageCommand = new Command(() => GoTo(CurrentPage - 1), () => CurrentPage > 1);
			NavigateToNextPageCommand = new Command(() => GoTo(CurrentPage + 1), () => CurrentPage < PageCount);
			Content = _page;
		}

		public DocumentSource Source { get => (DocumentSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

		public LayoutMode LayoutMode { get; set; }

		public bool EnableHardwareAcceleration { get; set; }

		public int PageCount { get; private set; }

		public int CurrentPage { get; private set; }

		public Command NavigateToPreviousPageCommand { get; }

		public Command NavigateToNextPageCommand { get; }

		void Load()
		{
			var bytes = Source?.Bytes;
			PageCount = bytes == null ? 0 : Regex.Matches(Encoding.ASCII.GetString(bytes), @"/Type\s*/Page(?!s)").Count;
			GoTo(PageCount > 0 ? 1 : 0);
		}

		void GoTo(int page)
		{
			CurrentPage = page;
			_page.Text = PageCount > 0 ? $"Page {CurrentPage} of {PageCount}" : string.Empty;
			NavigateToPreviousPageCommand.ChangeCanExecute();
			NavigateToNextPageCommand.ChangeCanExecute();
		}
	}
}
