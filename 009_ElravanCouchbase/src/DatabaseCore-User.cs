/*
 * User-related data access for the partial DatabaseCore class, working either against a Couchbase
 * Server cluster through N1QL or against an embedded Couchbase Lite database, as Manager.UseServer
 * or GetQuerySource selects. Lookups by name, email or company first query for matching RowIds,
 * then load each full User document through GetUserAsync(Guid), which derives the document key
 * from the RowId. The login check, EmailExistsAsync and the password overload build on the
 * username/email lookup. Deletion asks IsUserInUseAsync whether to lock an account or remove it,
 * and saves go through SaveUserAsync.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Couchbase.Query;
using DorvaLix.CMS.API.ServiceLayer;
using DorvaLix.Couchbase;
using Elravan.API.Data;
using Elravan.API.Data.User;
using Elravan.API.ServiceLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;

namespace Elravan.Couchbase
{
	/// <summary>
	/// Database functions related to Users, Cards, and Material Sets
	/// </summary>
	public partial class DatabaseCore : DatabaseBase, IDatabaseCoreBase
	{
		/// <summary>
		/// Counts users per UserTypeId. Users whose UserTypeId is null are left out. Mobile throws,
		/// and any other source value falls through to return null.
		/// </summary>
		public async Task<Dictionary<Guid, int>> GetUserTypeUserCountAsync()
		{
			var source = GetQuerySource();
			switch (source)
			{
				case QuerySources.Server:
					var qo = new QueryOptions();
					// RequestPlus makes the query wait for pending index updates, so users saved
					// just before the call are counted.
					qo.ScanConsistency(QueryScanConsistency.RequestPlus);
					var result = await Manager.TheCluster.QueryAsync<dynamic>($"SELECT UserTypeId, COUNT(RowId) AS UserCount FROM {BucketName} WHERE {CreateDocumentTypeIdFilterForServer("User")} AND UserTypeId IS NOT NULL GROUP BY UserTypeId", qo);
					QueryHelpers.CheckQueryResult(result);
					var results = new Dictionary<Guid, int>();
					await foreach (var row in result.Rows)
					{
						// GROUP BY yields one row per UserTypeId, so Add sees each key only once.
						results.Add((Guid)row.UserTypeId, (int)row.UserCount);
					}
					return results;
				case QuerySources.Mobile:
					throw new NotSupportedException("GetUserTypeUserCountAsync is not supported on mobile");
			}
			return null;
		}

		/// <summary>
		/// Returns false when no user loads. A user still referenced by other documents is not
		/// removed but disabled and saved, and the method still returns true; otherwise the result
		/// of DeleteAsync is returned.
		/// </summary>
		public async Task<bool> DeleteUserAsync(Guid userId)
		{

			var userBase = await this.GetUserAsync(userId).ConfigureAwait(false);
			// A direct cast throws InvalidCastException if the loaded user is a different
			// IUserBase implementation; null passes through to the check below.
			var user = (Elravan.Couchbase.User.User)userBase;
			if (user == null)
				return false;

			if (await this.IsUserInUseAsync(userId).ConfigureAwait(false))
			{
				user.IsApproved = false;
				user.IsLockedOut = true;
				// setUpdated is left false here, so the Modify fields keep their previous values.
				await this.SaveUserAsync(user).ConfigureAwait(false);
				return true;
			}


			if (!(await this.DeleteAsync<Elravan.Couchbase.User.User>(user)))
				return false;

			return true;
		}

		/// <summary>
		/// Returns a User based on their Username
		/// </summary>
		public async Task<IUserBase> GetUserAsync(string usernameOrEmail)
		{
			// Null, empty or whitespace input returns null without running a query.
			if (string.IsNullOrWhiteSpace(usernameOrEmail))
				return null;
			if (Manager.UseServer)
			{
				IUserBase user = null;
				var result = await this.Manager.TheCluster.QueryAsync<dynamic>($@"SELECT meta().id AS id, RowId FROM {BucketName} 
																WHERE {CreateDocumentTypeIdFilterForServer("User")}
																AND (LOWER(UserName)=$email OR LOWER(Email)=$email)", options: (options) =>
				{
					options.Parameter("$email", usernameOrEmail.ToLower()).AdHoc(false).Metrics(false);
				}).ConfigureAwait(false);
				QueryHelpers.CheckQueryResult(result);
				// Only the first row is used. If several users share a name or email, the one
				// returned depends on result order.
				var row = await result.FirstOrDefaultAsync().ConfigureAwait(false);
				if (row != null)
				{
					user = await this.GetUserAsync((Guid)row.RowId).ConfigureAwait(false);
				}
				return user;
			}

			// Like the server branch, the mobile query matches lowercased UserName or Email.
			using (IQuery query = QueryBuilder.Select(SelectResult.Expression(Meta.ID),
					   SelectResult.Expression(Expression.Property("RowId")))
										  .From(DataSource.Database(this.Database))
										  .Where(Meta.ID.Like(Expression.String("User~%")).And(
													 Function.Lower(
															Expression.Property("UserName"))
															.EqualTo(Expression.String(usernameOrEmail.ToLower()))
													 .Or(Function.Lower(Expression.Property("Email")).EqualTo(Expression.String(usernameOrEmail.ToLower())))
								  )))
			{
				foreach (var row in query.Execute())
				{
					// Returning inside the loop gives "first match or null", like the server
					// branch.
					return await this.GetUserAsync(row.GetGuidRequired("RowId"));
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the user only when the password matches the stored one (a user with none never
		/// matches); a match can stamp the login date.
		/// </summary>
		public async Task<IUserBase> GetUserAsync(string usernameOrEmail, SecureString password, bool UpdateLastLoginDate = true)
		{
			// The pattern also rejects a result that is not the concrete User type, because only
			// that type exposes Password and GetPassword.
			if (!(await this.GetUserAsync(usernameOrEmail).ConfigureAwait(false) is Elravan.Couchbase.User.User user))
				return null;
			// Both passwords are converted to plain strings through NetworkCredential and compared
			// ordinally, so the match is case-sensitive.
			if (string.IsNullOrWhiteSpace(user.Password) || new NetworkCredential(string.Empty, user.GetPassword()).Password != new NetworkCredential(string.Empty, password).Password)
				return null;
			if (UpdateLastLoginDate)
			{
				user.LastLoginDate = DateTimeOffset.Now;
				// The save leaves setUpdated false, so a login changes LastLoginDate without
				// touching the Modify fields.
				await this.SaveUserAsync(user).ConfigureAwait(false);
			}
			return user;
		}

		/// <summary>
		/// True when a user other than userRowId has this e-mail address.
		/// </summary>
		public async Task<bool> EmailExistsAsync(string email, Guid? userRowId = null)
		{
			var user = await this.GetUserAsync(email).ConfigureAwait(false);
			// The lookup also matches on UserName, so the Email comparison drops hits found only
			// by name. With userRowId null, user.RowId != null is always true, so any user holding
			// the address counts.
			return user != null && string.Equals(user.Email, email, StringComparison.OrdinalIgnoreCase) && user.RowId != userRowId;
		}

		/// <summary>
		/// A user is in use while another document names them as its creator, note writer or
		/// follow-up user.
		/// </summary>
		public async Task<bool> IsUserInUseAsync(Guid? userId)
		{
			if (!userId.HasValue)
				return false;
			if (Manager.UseServer)
			{
				// The query counts every non-User document naming the id in any of the three
				// fields. The id is passed as a string, so those fields are compared as strings.
				var result = await this.Manager.TheCluster.QueryAsync<dynamic>($@"SELECT COUNT(*) AS count FROM {BucketName}
																WHERE meta().id NOT LIKE 'User~%'
																AND (CreateUserId=$userId OR NoteUserId=$userId OR FollowUpMemberId=$userId)",
					new QueryOptions().Parameter("$userId", userId.Value.ToString())).ConfigureAwait(false);
				QueryHelpers.CheckQueryResult(result);
				var row = await result.FirstOrDefaultAsync().ConfigureAwait(false);
				return row != null && row.count > 0;
			}

			var id = Expression.String(userId.Value.ToString());
			using (IQuery query = QueryBuilder.Select(SelectResult.Expression(Meta.ID))
										  .From(DataSource.Database(this.Database))
										  .Where(Expression.Property("CreateUserId").EqualTo(id)
													 .Or(Expression.Property("NoteUserId").EqualTo(id))
													 .Or(Expression.Property("FollowUpMemberId").EqualTo(id))))
			{
				// The mobile query has no document-id filter, so User documents are excluded here.
				// Any stops at the first qualifying row.
				return query.Execute().Any(row => !row.GetId().StartsWith("User~"));
			}
		}

		public async Task<IUserBase> GetUserAsync(Guid rowId)
		{
			IUserBase user = null;

			// This temporary User only carries the RowId so that its Id property produces the
			// document key for GetAsync.
			var u = new Elravan.Couchbase.User.User()
			{
				RowId = rowId
			};

			user = await this.GetAsync<Couchbase.User.User>(u.Id).ConfigureAwait(false);
			return user;
		}

		/// <summary>
		/// Builds an unsaved user owned by the current user. With firmIdOverride, the firm card
		/// must exist, and the type is the first advertiser type, else the first
		/// funeral-professional type. The caller must save the result.
		/// </summary>
		public async Task<IUserBase> CreateUserForFirmAsync(Guid? firmIdOverride = null)
		{

			Guid? userTypeId = null;
			ICard card = null;
			if (firmIdOverride != null)
			{
				card = await Manager.GetCardAsync(firmIdOverride, false).ConfigureAwait(false);
				if (card == null)
					return null;
				var types = await GetUserTypesAsync().ConfigureAwait(false);
				userTypeId = types.FirstOrDefault(t => t.IsAdvertiser())?.RowId;
				if (userTypeId == null)
				{
					userTypeId = types.FirstOrDefault(t => t.IsFuneralProfessional())?.RowId;
				}
			}

			IUserBase user = null;


			// user is overwritten below, so only owner matters after this line.
			var owner = user = await GetUserAsync(Manager.UserId).ConfigureAwait(false);

			if (owner == null)
				return null;


			user = new Elravan.Couchbase.User.User()
			{
				RowId = Guid.NewGuid(),
				CreateDate = DateTimeOffset.Now,
				CreateUserId = owner.RowId,
				FirmGuid = firmIdOverride ?? owner.FirmGuid,
				UserTypeId = userTypeId ?? owner.UserTypeId,
				VerificationType = VerificationTypes.AutoVerified,
				IsApproved = true,
				LastActivityDate = DateTimeOffset.Now,
				ModifyUserId = Manager.UserId,
				ModifyPlatform = Manager.PlatformCode,
				ModifyDate = DateTimeOffset.Now,
				CompanyName = card?.CardName ?? owner.CompanyName,
				Address1 = card?.Address1 ?? owner.Address1,
				Address2 = card?.Address2 ?? owner.Address2,
				CityName = card?.CityName ?? owner.CityName,
				State = card?.StateName ?? owner.State,
				PostalCode = card?.PostalCode ?? owner.PostalCode,
				CountryGuid = card?.CountryGuid ?? owner.CountryGuid,
				WorkPhone = card?.Phone ?? owner.WorkPhone
			};
			return user;
		}

		/// <summary>
		/// The concrete type and a non-empty RowId are required because the document key derives
		/// from RowId. CreateDate is filled only while it still holds DateTimeOffset.MinValue.
		/// </summary>
		public async Task SaveUserAsync(IUserBase user, bool setUpdated = false)
		{
			var u = user as Elravan.Couchbase.User.User;
			if (u == null)
			{
				throw new NotSupportedException("user must be of type " + typeof(Elravan.Couchbase.User.User).FullName);
			}
			if (u.RowId == Guid.Empty)
				throw new ArgumentException("User has not been properly initialized.", "User.RowId");

			if (user.CreateDate == DateTimeOffset.MinValue)
				user.CreateDate = DateTimeOffset.Now;
			if (setUpdated)
			{
				user.ModifyUserId = this.Manager.UserId;
				user.ModifyPlatform = Manager.PlatformCode;
				user.ModifyDate = DateTimeOffset.Now;
			}

			await this.SaveAsync(u).ConfigureAwait(false);
		}

		/// <summary>
		/// Returns a list of Users in the provided Company, defaulting to the current company
		/// </summary>
		public async Task<IEnumerable<IUserBase>> GetUsersInCompanyAsync(Guid companyId)
		{
			IUserBase user = null;
			List<IUserBase> results = new List<IUserBase>();
			// 1 selects the server query and 2 the mobile query.
			switch (Manager.UseServer ? 1 : 2)
			{
				case 1:
					var result = await this.Manager.TheCluster.QueryAsync<dynamic>("SELECT meta().id AS id, RowId FROM " + BucketName + " "
										+ "WHERE ( " + CreateDocumentTypeIdFilterForServer("User") + " ) "
										+ "AND FirmGuid = $firmGuid", options: (options) =>
										{
											// The Guid is passed as a string to match FirmGuid as
											// stored.
											options.Parameter("$firmGuid", companyId.ToString());
										}).ConfigureAwait(false);
					QueryHelpers.CheckQueryResult(result);
					await foreach (var row in result.Rows)
					{
						user = await this.GetUserAsync((Guid)row.RowId).ConfigureAwait(false);
						// A row whose document no longer loads is skipped rather than added as
						// null.
						if (user != null)
							results.Add(user);
					}
					break;
				case 2:
					using (IQuery query = QueryBuilder.Select(SelectResult.Expression(Meta.ID),
						SelectResult.Expression(Expression.Property("FirmGuid")),
						SelectResult.Expression(Expression.Property("RowId")))
											  .From(DataSource.Database(this.Database))
						.Where(Meta.ID.Like(Expression.String("User~%")).And(
									 Expression.Property("FirmGuid").EqualTo(Expression.String(companyId.ToString())))))
					{
						foreach (var _row in query.Execute())
						{
							user = await this.GetUserAsync(_row.GetGuidRequired("RowId")).ConfigureAwait(false);
							if (user != null)
								results.Add(user);
						}
					}
					break;
			}
			// Sorted by first name, then last name.
			return results.OrderBy(u => u.FirstName).ThenBy(u => u.LastName);
		}

		/// <summary>
		/// Sends an email to the provided email address to generate a code that can be used by the designated memberapi
		/// </summary>
		public async Task<bool> RequestPassword(string email, Uri endpoint)
		{
			// Password recovery is delegated to the membership API at the endpoint. The call
			// returns true on OK, throws the error the response carries, and otherwise returns
			// false.
			MemberHttpClient memberHttpClient = new MemberHttpClient(endpoint.AbsoluteUri, null);
			MembershipAuthRequest membershipAuthRequest = new MembershipAuthRequest
			{
				Email = email
			};
			CmsMembershipResponse membershipResponse = await memberHttpClient.RecoverPassword(membershipAuthRequest);
			if (membershipResponse.ResponseCode == DorvaLix.CMS.API.ApiResonseCode.OK)
				return true;
			if (membershipResponse.Error != null)
				throw membershipResponse.Error;

			return false;
		}
	}
}
