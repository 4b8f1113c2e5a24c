/*
 * Describes broadcast messages with an optional display window, a Markdown body, an importance,
 * the application area they belong to and a version string. MessageAreas names each place a
 * message can target, and FindMessagesAsync and LogMessage in the core database contract search
 * for and record them. MarkdownStyles pairs each formatting choice with the Markdown text it
 * stands for. This is kept in CodeName, so a style can be turned into its syntax without a lookup
 * table.
 */
using DorvaLix.Core;
using Elravan.API.Data.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Elravan.API.Data.Communication
{
    public interface IMessage : IDataObject
    {
        /// <summary>
        /// Both bounds are nullable, so either end of the window may be left open.
        /// </summary>
        DateTimeOffset? StartDate { get; set; }

        DateTimeOffset? EndDate { get; set; }

        String Markdown { get; set; }

        MessageImportances Importance { get; set; }

        MessageAreas Area { get; set; }

        String Version { get; set; }
    }

    /// <summary>
    /// No explicit values, so Normal is 0 and is what an unassigned Importance reads as.
    /// </summary>
    public enum MessageImportances
    {
        Normal,
        High,
        Low
    }

    /// <summary>
    /// Description for the message area(s)
    /// </summary>
    public enum MessageAreas
    {
        /// <summary>
        /// none
        /// </summary>
        [Description("")]
        NotSet = 0,
        /// <summary>
        /// App launch
        /// </summary>
        [Description("Application start (after login)")]
        AppStart = 1,
        /// <summary>
        /// Values are grouped by range: 10s for the e-book screens, 20 to 40 for groups, favorites
        /// and cards, 100s for contacts and tasks, 200 for invoices and 1000s for firm, profile and
        /// about. Download is 14 even though it is declared last. The enum has no Flags attribute,
        /// so a message targets one area.
        /// </summary>
        [Description("e-RED BOOK Search")]
        EBookSearch = 10,
        [Description("e-RED BOOK Contents")]
        EBookTOC = 11,
        [Description("e-RED BOOK Printed Book Results")]
        EBookResults = 12,
        [Description("e-RED BOOK Single-Column Results")]
        EBookResultsList = 13,
        [Description("Groups")]
        Groupings = 20,
        [Description("Favorites")]
        Favorites = 30,
        [Description("Cards")]
        Cards = 40,
        /// <summary>
        /// Obsolete, not to be used.  Uses the two options below instead
        /// </summary>
        [Description("Notes / Contacts")]
        NotesContacts = 100,
        [Description("Contacts")]
        Contacts = 101,
        [Description("Tasks")]
        Tasks = 102,
        [Description("Invoices")]
        Invoices = 200,
        [Description("My Firm")]
        Firm = 1000,
        [Description("My Profile")]
        Profile = 1001,
        [Description("About")]
        About = 1002,
        /// <summary>
        /// Downloading the e-book
        /// </summary>
        [Description("e-RED BOOK Download")]
        Download = 14,
        /// <summary>
        /// Every area
        /// </summary>
        [Description("General")]
        General = 2
    }

    /// <summary>
    /// Description / attribute used for the MARKDOWN entries
    /// </summary>
    public enum MarkdownStyles
    {
        /// <summary>
        /// none
        /// </summary>
        [Description(""), CodeName("")]
        NotSet = 0,
        /// <summary>
        /// Heading prefixes end in a space, as Markdown requires between the hashes and the heading
        /// text.
        /// </summary>
        [Description("Heading 1"), CodeName("# ")]
        Heading1 = 1,
        [Description("Heading 2"), CodeName("## ")]
        Heading2 = 2,
        [Description("Heading 3"), CodeName("### ")]
        Heading3 = 3,
        [Description("Heading 4"), CodeName("#### ")]
        Heading4 = 4,
        /// <summary>
        /// Bold, italic and both are shown by one, two or three asterisks around the sample text.
        /// </summary>
        [Description("Bold"), CodeName("**bold**")]
        Bold = 5,
        [Description("Italic"), CodeName("*italic*")]
        Italic = 6,
        [Description("Bold and Italic"), CodeName("***bold / italic***")]
        BoldItalic = 7,
        [Description("Numbered List"), CodeName("1. Item 1")]
        NumberList = 8,
        [Description("Bullet List"), CodeName("- Item 1")]
        BulletList = 9,
        [Description("Horizontal Rule"), CodeName("---")]
        HorizontalRule = 10,
        /// <summary>
        /// Uses the angle-bracket form that Markdown renders as a bare link.
        /// </summary>
        [Description("Link"), CodeName("<http://google.com>")]
        Link = 11
    }
}
