/*
 * Authentication back ends: None is explicitly 0, then Membership 1 and Identity 2.
 */
namespace DorvaLix.CMS.API
{
	public enum AuthenticationSystems
	{
		None = 0,
		Membership,
		Identity
	}

}
