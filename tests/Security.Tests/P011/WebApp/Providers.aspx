<%@ Page Language="C#" EnableSessionState="False" %>
<%@ Import Namespace="System.Web.Profile" %>
<script runat="server">
	static string Run(object provider, Action call)
	{
		try { call(); return provider.GetType().Name + ": ran"; }
		catch (Exception e) { return provider.GetType().Name + ": " + e.GetType().FullName + ": " + e.Message; }
	}
</script>
<%= Run(Membership.Provider, () => Membership.ValidateUser("ann", "secret!1")) %>
<%= Run(Roles.Provider, () => Roles.IsUserInRole("ann", "Admins")) %>
<%= Run(ProfileManager.Provider, () => ProfileManager.GetNumberOfProfiles(ProfileAuthenticationOption.All)) %>
