/*
 * A document that keeps a reference to its owning parent document.
 */
namespace DorvaLix.Couchbase
{
	public class DocumentBaseOwned<O> : DocumentBase where O : DocumentBase
	{
		protected DocumentBaseOwned(O owner, string type) : base(type)
		{
			Owner = owner;
		}

		public virtual O Owner { get; internal set; }
	}
}
