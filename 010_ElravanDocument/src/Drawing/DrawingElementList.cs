/*
 * Stacks drawing elements vertically: each added element gets Top set to the current bottom edge,
 * the largest Top plus Height, so elements pile up in add order.
 */
using System.Collections.Generic;

namespace Elravan.Document.Drawing
{
	public class DrawingElementList : List<IDrawingElement>
	{
		public float Height
		{
			get
			{
				float height = 0;

				foreach (var i in this)
				{
					if (i.Top + i.Height > height)
						height = i.Top + i.Height;
				}

				return height;
			}
		}

		public new void Add(IDrawingElement item)
		{
			item.Top = Height;
			base.Add(item);
		}

		public void Add(IDataElement element)
		{
			foreach (var i in element.DrawingElements)
			{
				Add(i);
			}
		}
	}
}
