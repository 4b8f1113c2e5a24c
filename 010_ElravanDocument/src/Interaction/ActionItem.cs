/*
 * One action offered for a document element; its short name and icon are read from attributes on
 * its ActionType enum value.
 */
using DorvaLix.Core;

namespace Elravan.Document.Interaction
{
    public class ActionItem
    {
		public ActionTypes ActionType { get; set; }
        public string ActionName { get; set; }

        public ActionPriorities Priority { get; set; }

		/// <summary>
		/// Falls back to ActionName when the enum value carries no DisplayAttribute name.
		/// </summary>
		public string ShortName => ActionType.GetCustomAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>()?.Name ?? ActionName;

        public ActionPermissions Permission { get; set; }
		public object Data { get; set; }

		/// <summary>
		/// Null when the action type has no CodeNameAttribute (NotSet).
		/// </summary>
		public string Icon => ActionType.GetCustomAttribute<CodeNameAttribute>()?.CodeName;
	}
}
