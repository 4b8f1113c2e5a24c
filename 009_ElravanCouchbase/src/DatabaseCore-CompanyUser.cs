/*
 * Part of DatabaseCore that looks up a company's users, a user's display name and a listing's
 * volumes. Each method first asks GetQuerySource() where to read from: the server branch sends
 * N1QL text to the cluster, with the bucket name and ids built into the string. The local branch
 * runs a Couchbase Lite query on Database and picks document types by the "TypeName~" prefix on
 * the document id. Callers always get a collection or string back, even when nothing matches.
 */
using Couchbase.Lite.Query;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.Couchbase.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Elravan.Couchbase
{
    public partial class DatabaseCore : DatabaseBase, IDatabaseCoreBase
    {
        /// <summary>
        /// Returns users whose FirmGuid equals companyId. The local branch runs only when companyId
        /// is the signed-in user's FirmGuid. For any other company, or when Manager.User is null,
        /// the result is an empty list.
        /// </summary>
        public async Task<IEnumerable<IUserBase>> GetAllAssignableUsersAsync(Guid companyId)
        {
            List<IUserBase> users = new List<IUserBase>();

            if (GetQuerySource() == QuerySources.Server)
            {
                var rslt = await Manager.TheCluster.QueryAsync<object>($"SELECT {nameof(User.User.RowId)} AS id FROM {BucketName} WHERE {CreateDocumentTypeIdFilterForServer(nameof(User.User))} AND {nameof(User.User.FirmGuid)}='{companyId}'").ConfigureAwait(false);
                
                // The query result is checked here, before its rows are enumerated.
                rslt.CheckQueryResult();

                await foreach (dynamic doc in rslt.Rows)
                {
                    // The SELECT returns only the RowId, aliased as id. Each user is then loaded
                    // by its own awaited GetUserAsync call, so N matching rows mean N further
                    // loads.
                    users.Add(await GetUserAsync((Guid)doc.id));
                }
            }
            else if (companyId == Manager.User?.FirmGuid)
            {
                // The FirmGuid comparison is done on strings, so the stored value must match
                // Guid.ToString()'s lowercase, hyphenated form.
                using (var Query = QueryBuilder.Select(SelectResult.Expression(Meta.ID), SelectResult.Expression(Expression.Property(nameof(User.User.RowId))))
                                .From(DataSource.Database(Database))
                                .Where(Meta.ID.Like(Expression.String($"{nameof(User.User)}~%")).And(Expression.Property(nameof(User.User.FirmGuid)).EqualTo(Expression.String(companyId.ToString())))))
                {
                    foreach (Result row in (await Query.ExecuteAsync().ConfigureAwait(false)))
                    {
                        users.Add(await GetUserAsync(row.GetGuidRequired(nameof(User.User.RowId))));
                    }
                }
            }

            return users;
        }

        /// <summary>
        /// A null userId returns null. An id with no readable document returns an empty string.
        /// Otherwise the result is last name before first name with ", " when lastFirst is true,
        /// and first name before last name with a space when it is false.
        /// </summary>
        public async Task<string> GetUserFullNameAsync(Guid? userId, bool lastFirst)
        {
            if (!userId.HasValue)
                return null;

            StringBuilder Temp = new StringBuilder();
            // A User is built only to get the document key (Id) that matches this RowId.
            User.User User = new User.User() { RowId = userId.Value };

            string LastName = null;
            string FirstName = null;

            switch (GetQuerySource())
            {
                case QuerySources.Server:
                    var rslt = await Manager.TheCluster.QueryAsync<dynamic>($"SELECT FirstName, LastName FROM `{BucketName}` WHERE meta().id='{User.Id}'").ConfigureAwait(false);
                    // Names are read only when a result exists and its metadata status is Running;
                    // otherwise both names stay null.
                    if (rslt != default && rslt.MetaData?.Status == global::Couchbase.Query.QueryStatus.Running)
                    {
                        var doc = await rslt.FirstOrDefaultAsync().ConfigureAwait(false);
                        if (doc != null)
                        {
                            LastName = doc.LastName;
                            FirstName = doc.FirstName;
                        }
                    }

                    break;

                case QuerySources.Mobile:
                    using (var WhereInTemp = QueryBuilder.Select(SelectResult.Property("FirstName"), SelectResult.Property("LastName"))
                                .From(DataSource.Database(Database)).Where(Meta.ID.EqualTo(Expression.String(User.Id))))
                    {
                        foreach (Result row in (await WhereInTemp.ExecuteAsync().ConfigureAwait(false)))
                        {
                            FirstName = row.GetString("FirstName");
                            LastName = row.GetString("LastName");
                            // Only the first matching row is used.
                            break;
                        }
                    }

                    break;
            }

            if (lastFirst)
            {
                // A blank last name is skipped, so the builder is still empty when AppendToken
                // adds the first name.
                if (!string.IsNullOrWhiteSpace(LastName))
                {
                    Temp.Append(LastName);
                }

                Temp.AppendToken(FirstName, ", ");
            }
            else
            {
                // The same blank check as above, here applied to the first name, which comes first
                // in this order.
                if (!string.IsNullOrWhiteSpace(FirstName))
                {
                    Temp.Append(FirstName);
                }

                Temp.AppendToken(LastName, ' ');
            }

            return Temp.ToString();
        }
        
        /// <summary>
        /// The server path sorts by title and maps each row straight to a DirectoryVolume from
        /// three fields. The local path sorts by volume letter and loads each volume in full by its
        /// document id.
        /// </summary>
        public async Task<Elravan.API.Data.VolumeCollection> GetCollectionVolumesAsync(Guid listingId)
        {
            Elravan.API.Data.VolumeCollection ReturnList = new Elravan.API.Data.VolumeCollection();

            if (GetQuerySource() == QuerySources.Server)
            {
                // On the server the listing id is matched against the masterId field, while the
                // local query below uses the ListingId property name.
                var rslt = await Manager.TheCluster.QueryAsync<DirectoryVolume>($"SELECT objectType, rowId, title FROM `{BucketName}` WHERE {CreateDocumentTypeIdFilterForServer(nameof(DirectoryVolume))} AND masterId = '{listingId}' ORDER BY title ASC");
                rslt.CheckQueryResult();

                await foreach (DirectoryVolume doc in rslt.Rows)
                {
                    ReturnList.Add(doc);
                }
            }
            else
            {
                using (var Query = QueryBuilder.Select(SelectResult.Expression(Meta.ID))
                                    .From(DataSource.Database(Database))
                                    .Where(
                                        Meta.ID.Like(Expression.String($"{nameof(DirectoryVolume)}~%"))
                                        .And(Expression.Property(nameof(DirectoryVolume.ListingId)).EqualTo(Expression.String(listingId.ToString())))
                                    ))
                {
                    // Results are ordered by Volume ascending. Each row's id is then loaded with
                    // the synchronous Get, one document per row.
                    foreach (var row in (await Query.OrderBy(Ordering.Expression(Expression.Property(nameof(DirectoryVolume.Volume))).Ascending()).ExecuteAsync().ConfigureAwait(false)))
                    {
                        ReturnList.Add(Get<DirectoryVolume>(row.GetId()));
                    }
                }
            }

            return ReturnList;
        }
    }
}
