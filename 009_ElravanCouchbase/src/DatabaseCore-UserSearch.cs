/*
 * Searches user documents with a N1QL query against the server cluster and turns each returned row
 * into a UserResult. A base SELECT joins each user to its user-type document, and each populated
 * search option then adds one condition joined with " AND ". Free-text values are bound as named
 * parameters. Rows are streamed and mapped, and each user's volume and quantity pairs are
 * flattened into one text field. Without a server connection the method throws instead of
 * searching.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Couchbase.Query;
using DorvaLix.Core;
using DorvaLix.Couchbase;
using Elravan.API.Data.User;
using Elravan.API.Search;
using Elravan.API.Search.Result;

namespace Elravan.Couchbase {
	/// <exclude/>
	public partial class DatabaseCore : DatabaseBase, API.Data.IDatabaseCoreBase {
		#region public Task<List<UserResult>> FindUsersAsync(UserSearchOptions options)
		/// <summary>
		/// Returns an empty list when nothing matches; options must not be null, because its
		/// members are read without a check.
		/// </summary>
		public async Task<List<UserResult>> FindUsersAsync(UserSearchOptions options) {
			var result = new List<UserResult>();

			if (Manager.UseServer) {
				// The join key is 'UserType~' followed by the user's type id. A user with no
				// matching type document gets '*NONE*', and a missing or null Options field reads
				// as 0. VQ collects each entry of Volumes as a Volume/Quantity object.
				var query = new StringBuilder($@"SELECT u.{nameof(IUserBase.RowId)}, u.{nameof(IUserBase.FirstName)}, u.{nameof(IUserBase.LastName)}, 
													  u.{nameof(IUserBase.CompanyName)}, u.{nameof(IUserBase.Email)}, u.{nameof(IUserBase.WorkPhone)},
													  u.{nameof(IUserBase.IsApproved)}, u.{nameof(IUserBase.VerificationType)}, 
													  u.{nameof(IUserBase.LastActivityDate)}, u.{nameof(IUserBase.CreateDate)}, 
													  u.{nameof(IUserBase.FirmGuid)}, IFMISSINGORNULL(u.`{nameof(User.User.Options)}`,{(ushort)0}) AS `{nameof(User.User.Options)}`,
													  IFMISSINGORNULL(ut.{nameof(IUserType.Description)}, '*NONE*') AS UserType,
													  ARRAY {{""Volume"":v.Volume, ""Quantity"":v.Quantity}} FOR v IN u.Volumes END AS VQ
													FROM `{BucketName}` AS u
													LEFT JOIN `{BucketName}` AS ut ON meta(ut).id = ('UserType~' || u.{nameof(User.User.UserTypeId)})
													WHERE {CreateDocumentTypeIdFilterForServer(nameof(User.User), "u")}");

				var queryOptions = new QueryOptions();

				if (!string.IsNullOrWhiteSpace(options.Email)) {
					// Text filters match case-insensitively anywhere in the field: an Email filter
					// of "SMITH" matches "j.smith@host" because both sides are lowered and wrapped
					// in % wildcards.
					query.AppendToken("LOWER(u.Email) LIKE '%' || LOWER($email) || '%'", " AND ");
					queryOptions.Parameter("email", options.Email);
				}
				if (!string.IsNullOrWhiteSpace(options.FirstName)) {
					query.AppendToken("LOWER(u.FirstName) LIKE '%' || LOWER($firstName) || '%'", " AND ");
					queryOptions.Parameter("firstName", options.FirstName);
				}
				if (!string.IsNullOrWhiteSpace(options.LastName)) {
					query.AppendToken("LOWER(u.LastName) LIKE '%' || LOWER($lastName) || '%'", " AND ");
					queryOptions.Parameter("lastName", options.LastName);
				}
				if (!string.IsNullOrWhiteSpace(options.CompanyName)) {
					query.AppendToken("LOWER(u.CompanyName) LIKE '%' || LOWER($companyName) || '%'", " AND ");
					queryOptions.Parameter("companyName", options.CompanyName);
				}
				if (!string.IsNullOrWhiteSpace(options.WorkPhone)) {
					query.AppendToken("LOWER(u.WorkPhone) LIKE '%' || LOWER($workPhone) || '%'", " AND ");
					queryOptions.Parameter("workPhone", options.WorkPhone);
				}
				// The remaining filters write their values straight into the query text instead of
				// binding parameters.
				if (options.IsApproved.HasValue)
					query.AppendToken($"u.{nameof(IUserBase.IsApproved)}={options.IsApproved}", " AND ");
				if (options.UserType != null && options.UserType.RowId != Guid.Empty)
					query.AppendToken($"u.{nameof(User.User.UserTypeId)}='{options.UserType.RowId}'", " AND ");
				if (options.VerificationType != VerificationTypes.NotSet)
					query.AppendToken($"u.{nameof(IUserBase.VerificationType)}={(ushort)options.VerificationType}", " AND ");
				if (options.IsCompanyAdmin.HasValue)
					query.AppendToken($"BITAND(u.{nameof(User.User.Options)}, 1) = {(options.IsCompanyAdmin.Value ? 1 : 0)}", " AND ");
				if (options.FirmGuid.HasValue)
					query.AppendToken($"u.{nameof(User.User.FirmGuid)}='{options.FirmGuid}'", " AND ");

				IQueryResult<dynamic> queryResult = await Manager.TheCluster.QueryAsync<dynamic>(query.ToString(), queryOptions).ConfigureAwait(false);
				QueryHelpers.CheckQueryResult(queryResult);

				await foreach (var row in queryResult.Rows) {
					var user = new UserResult {
						RowId = row.RowId,
						FirstName = row.FirstName,
						LastName = row.LastName,
						CompanyName = row.CompanyName,
						Email = row.Email,
						IsApproved = row.IsApproved,
						VerificationType = (VerificationTypes)row.VerificationType,
						CreateDate = row.CreateDate,
						LastActivityDate = row.LastActivityDate,
						Options = (ProfileOptions)(int)row.Options,
						UserType = row.UserType,
						FirmId = row.FirmGuid
					};
					result.Add(user);

					var volumes = new StringBuilder();
					// Each pair is written as the volume followed immediately by the quantity
					// rounded to no decimals, so volume 5 with quantity 12.6 gives "513". Pairs
					// are separated by ", ".
					foreach (var vq in row.VQ)
						volumes.AppendToken(string.Format("{0}{1:0}", (object)vq.Volume, (object)vq.Quantity), ", ");
					user.Volumes = volumes.ToString();
				}
			}
			else
				throw new NotImplementedException("FindUsers only works from server connection (for now)");

			return result;
		}
		#endregion
	}
}
