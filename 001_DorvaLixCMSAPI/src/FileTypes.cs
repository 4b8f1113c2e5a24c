/*
 * File kinds stored as one byte each, mostly a character code. Each member pairs a Font Awesome
 * class name with an HTML numeric character reference.
 */
using DorvaLix.Core;

namespace DorvaLix.CMS.API
{
	public enum FileTypes : byte
	{
		[CodeName("fa-file-o"), CodeValue("&#xf016;")]
		NotSet = 42,
		[CodeName("fa-file-pdf-o"), CodeValue("&#xf1c1;")]
		PDF = (byte)'P',
		[CodeName("fa-file-excel-o"), CodeValue("&#xf1c3;")]
		Excel = (byte)'X',
		[CodeName("fa-file-word-o"), CodeValue("&#xf1c2;")]
		Word = (byte)'W',
		[CodeName("fa-file-powerpoint-o"), CodeValue("&#xf1c4;")]
		PowerPoint = (byte)'O',
		[CodeName("fa-file-image-o"), CodeValue("&#xf1c5;")]
		Image = (byte)'I',
		[CodeName("fa-file-archive-o"), CodeValue("&#xf1c6;")]
		Zip = (byte)'Z',
		[CodeName("fa-file-text-o"), CodeValue("&#xf0f6;")]
		Text = (byte)'T',
		[CodeName("fa-file-video-o"), CodeValue("&#xf1c8;")]
		Video = (byte)'V'
	}

}
