/*
 * Unit tests for the core helpers: calendar period ranges worked out from a seed date, a list that
 * passes on item property changes only while the items are in it, a short text form of GUIDs,
 * string encryption and password hashes, and CSV export of attributed properties. Each test builds
 * its own input inline and checks results through the public API, so the tests share no state and
 * can run in any order.
 */
using System;
using System.IO;
using DorvaLix.Core;
using Xunit;

namespace Elravan.Tests.Core
{
    public class CoreTests
    {
        /// <summary>
        /// Each row gives a period, a seed day, and the expected first and last days. A mid-August
        /// seed gives last quarter as April 1 to June 30. A mid-February seed moves last quarter
        /// into the previous year. A seed on March 1 of a leap year gives yesterday as February 29.
        /// </summary>
        [Theory]
        [InlineData(CalendarTimePeriods.LastQuarter, "2024-08-15", "2024-04-01", "2024-06-30")]
        [InlineData(CalendarTimePeriods.LastQuarter, "2024-02-10", "2023-10-01", "2023-12-31")]
        [InlineData(CalendarTimePeriods.ThisQuarter, "2024-11-03", "2024-10-01", "2024-12-31")]
        [InlineData(CalendarTimePeriods.LastMonth, "2024-01-20", "2023-12-01", "2023-12-31")]
        [InlineData(CalendarTimePeriods.Yesterday, "2024-03-01", "2024-02-29", "2024-02-29")]
        [InlineData(CalendarTimePeriods.LastWeek, "2024-05-22", "2024-05-13", "2024-05-19")]
        public void CalendarPeriodsSpanTheirWholeDays(CalendarTimePeriods period, string seed, string start, string end)
        {
            // The seed gets a zero offset, so the day parsed from the string is the day the range
            // is computed from.
            var range = Calendar.GetDateRange(new DateTimeOffset(DateTime.Parse(seed), TimeSpan.Zero), period);

            Assert.Equal(DateTime.Parse(start), range.StartDate.Date);
            Assert.Equal(DateTime.Parse(end), range.EndDate.Date);
            // Whole-day periods run from midnight to the last millisecond of the end day,
            // 23:59:59.999.
            Assert.Equal(TimeSpan.Zero, range.StartDate.TimeOfDay);
            Assert.Equal(new TimeSpan(0, 23, 59, 59, 999), range.EndDate.TimeOfDay);
        }

        [Fact]
        public void CalendarToDatePeriodsEndAtTheSeedAndUnknownPeriodsThrow()
        {
            // The mid-day seed shows that to-date periods end at the exact seed instant, not at
            // the end of its day. Year-to-date starts at midnight on January 1 with the seed's
            // zero offset.
            var seed = new DateTimeOffset(2024, 5, 20, 10, 30, 0, TimeSpan.Zero);

            Assert.Equal(seed, Calendar.GetDateRange(seed, CalendarTimePeriods.ThisQuarterToDate).EndDate);
            Assert.Equal(new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero), Calendar.GetDateRange(seed, CalendarTimePeriods.YearToDate).StartDate);
            // NotSet has no range, so asking for it throws.
            Assert.Throws<NotSupportedException>(() => Calendar.GetDateRange(seed, CalendarTimePeriods.NotSet));
        }

        [Fact]
        public void TrackedItemsStopReportingOnceClearedFromTheList()
        {
            var item = new BindableBase();
            var list = new ObservableCollectionExtended<BindableBase> { TrackItemPropertyChanged = true };
            var reports = 0;
            list.ItemPropertyChanged += (s, e) => reports++;
            list.Add(item);
            // Only this change happens while the item is in the list. After Clear the item is no
            // longer watched, so the later change is not counted and the total stays at one.
            item.IsBusy = true;
            list.Clear();
            item.IsBusy = false;

            Assert.Equal(1, reports);
        }

        [Fact]
        public void ShortGuidEncodesToTwentyTwoUrlSafeCharactersAndBack()
        {
            var guid = Guid.NewGuid();
            // The implicit conversion to string gives the encoded form. Base64 of 16 bytes takes
            // 24 characters, two of them padding. The checks require 22 characters with no '/' or
            // '+', so the text fits in a URL.
            string text = new ShortGuid(guid);

            Assert.Equal(22, text.Length);
            Assert.DoesNotContain('/', text);
            Assert.DoesNotContain('+', text);
            Assert.Equal(guid, ShortGuid.Decode(text));
            // Casting the string back through ShortGuid must give the same Guid as Decode.
            Assert.Equal(guid, (Guid)(ShortGuid)text);
        }

        [Fact]
        public void EncryptionAndHashesRoundTrip()
        {
            // The secret mixes '/', '+' and '=', so the round trips cover the characters that
            // base64 text treats specially.
            const string secret = "card 4111/1111+x==";

            Assert.Equal(secret, Encrypt.DecryptString(Encrypt.EncryptString(secret)));
            var urlText = Encrypt.EncryptUrlString(secret);
            // The URL form carries no '=' padding and still decrypts to the original.
            Assert.DoesNotContain('=', urlText);
            Assert.Equal(secret, Encrypt.DecryptUrlString(urlText));

            var hash = Encrypt.ComputeHash("password");
            Assert.True(Encrypt.VerifyHash("password", hash));
            // Verification is case-sensitive: a password that differs only in case fails.
            Assert.False(Encrypt.VerifyHash("Password", hash));
        }

        /// <summary>
        /// Only properties marked ExportableOrdered are exported, in the order of the attribute's
        /// first argument. The second argument, when given, replaces the property name in the
        /// header.
        /// </summary>
        private class Row
        {
            [ExportableOrdered(2, "Full \"Name\"")]
            public string Name { get; set; }

            [ExportableOrdered(1)]
            public decimal Amount { get; set; }

            public string NotExported { get; set; }
        }

        [Fact]
        public void CsvExportOrdersQuotesAndLeavesNumbersBare()
        {
            var rows = new[] { new Row { Name = "Smith, \"Jo\"", Amount = 12.5m, NotExported = "x" } };

            // ExportCSV takes the attribute types that select the columns and returns a stream,
            // which is read back line by line.
            using var reader = new StreamReader(rows.ExportCSV(new[] { typeof(ExportableOrderedAttribute) }));

            // Amount comes first because its order is 1. Header texts are quoted, and any quotes
            // inside them are doubled.
            Assert.Equal("\"Amount\",\"Full \"\"Name\"\"\"", reader.ReadLine());
            // The decimal is written bare. The string is quoted, keeps its comma and has its
            // quotes doubled. No trailing line follows.
            Assert.Equal("12.5,\"Smith, \"\"Jo\"\"\"", reader.ReadLine());
            Assert.Null(reader.ReadLine());
        }
    }
}
