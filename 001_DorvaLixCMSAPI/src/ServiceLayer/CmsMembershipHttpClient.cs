using System;
using System.Text;
using System.Threading.Tasks;
using DorvaLix.Core;

namespace DorvaLix.CMS.API.ServiceLayer
{
	public class CmsMembershipHttpClient : ApiHttpClient
	{
		public CmsMembershipHttpClient(string endpoint, string controller = "member", System.Net.Http.HttpClient client = null) : base(endpoint, controller, client)
		{
		}

		/// <summary>
		/// Sent by POST, so credentials travel in the JSON body, not the URL.
		/// </summary>
		public virtual async Task<CmsMembershipAuthResponse> Authorize(CmsMembershipAuthRequest request)
		{
			return await Post<CmsMembershipAuthResponse>(request, "authorize");
		}

		/// <summary>
		/// Sent by GET, so Email and Username appear in the URL.
		/// </summary>
		public virtual async Task<CmsMembershipResponse> RecoverPassword(CmsMembershipRequest request)
		{
			return await Get<CmsMembershipResponse>(request, "recover");
		}

		/// <summary>
		/// Checks the specified username or email address against the CMS user database
		/// Note: Either username or email parameters can be null, which case that parameter will not be validated
		/// </summary>
		/// <param name="username"></param>
		/// <param name="email"></param>
		/// <returns>Returns true if the submitted username or email has already been used by a site member</returns>
		public virtual async Task<bool> CheckUsernameOrEmail(string username, string email)
		{
			var request = new CmsMembershipRequest() { Email = email, Username = username };
			var resp = await Get<CmsMembershipResponse>(request, "check");

			switch (resp.ResponseCode)
			{
				// AuthFailure means the name or email is free and gives false; OK means it is
				// taken and gives true.
				case ApiResonseCode.AuthFailure: return false;
				case ApiResonseCode.OK: return true;
				// NoOp comes back when neither username nor email was given.
				case ApiResonseCode.NoOp: throw new Exception("Invalid request. Please include either username or email.");
				// Any other code, including transport errors already captured in Error, is
				// rethrown. If Error is null, the throw raises NullReferenceException.
				default: throw resp.Error;
			}
		}

	}



	public class CmsMembershipRequest : ApiRequest
	{
		public string Email { get; set; }
		public string Username { get; set; }

		protected override void ToQueryStringInternal(ref StringBuilder sb)
		{
			base.ToQueryStringInternal(ref sb);

			AppendQueryStringValue(ref sb, nameof(Email), Email);
			AppendQueryStringValue(ref sb, nameof(Username), Username);

		}
	}

	public class CmsMembershipResponse : ApiResponse
	{

	}

	public class CmsMembershipAuthRequest : CmsMembershipRequest
	{
		public string Password { get; set; }

		protected override void ToQueryStringInternal(ref System.Text.StringBuilder sb)
		{
			base.ToQueryStringInternal(ref sb);

			// Password goes in the query string only if this request is ever sent by GET or
			// DELETE; Authorize uses POST.
			AppendQueryStringValue(ref sb, nameof(Password), Password);
		}

	}

	public class CmsMembershipAuthResponse : ApiResponse
	{
		public Guid UserId { get; set; }
		public string Username { get; set; }
		public string[] Roles { get; set; }

	}

}
