/*
 * Plain data holder for a numbered item, with its owner, name, extra text and an in-use marker.
 */
using DorvaLix.Core;
using Newtonsoft.Json;
using System;

namespace Elravan.API.Data
{
	public class NumberedObject : INumberedObject
	{
		public Guid ItemId { get; set; }
		public Guid OwnerId { get; set; }

		public int Number { get; set; }
		public bool IsInUse { get; set; }

		public string Name { get; set; }
		public string Extra { get; set; }
	}
}
