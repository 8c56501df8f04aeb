// Stand-in for the sign-in service (which can't be had here): nobody is ever signed in, so every
// component sees an anonymous user.
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace SignIn;

public sealed class AnonymousAuthenticationStateProvider : AuthenticationStateProvider
{
    public override Task<AuthenticationState> GetAuthenticationStateAsync()
        => Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity())));
}
