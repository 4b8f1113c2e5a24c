/*
 * Keeps volumes with their quantities in descending order of volume name, and finds one by name
 * regardless of case.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elravan.API.Data
{
    public class VolumeCollection : SortedObservableCollection<IVolumeAndQuantity>
    {
		public VolumeCollection() : base(new VolumeAndQuantityComparer(), null)
		{
		}

		public bool HasVolume(string volume)
		{
			return (this[volume] != null);
		}

		public IVolumeAndQuantity this[string volume]
		{
			get
			{
				if (string.IsNullOrWhiteSpace(volume))
					return null;

				return this.FirstOrDefault(vaq => (volume.Equals(vaq.Volume, StringComparison.OrdinalIgnoreCase)));
			}
		}
	}
	public class VolumeAndQuantityComparer : IComparer<IVolumeAndQuantity>
	{
		public int Compare(IVolumeAndQuantity x, IVolumeAndQuantity y)
		{
			string sx = x?.Volume ?? string.Empty;
			string sy = y?.Volume ?? string.Empty;

			// Negating the case-insensitive result sorts in descending order: "B" against "a"
			// compares positive, times -1 gives negative, so B comes first. A null item or a null
			// Volume counts as an empty string and sorts last.
			return string.Compare(sx, sy, StringComparison.OrdinalIgnoreCase) * -1;
		}
	}
}
