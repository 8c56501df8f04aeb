global using B3.Common.SessionState;
global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Web;
global using System.Net.Http.Json;
global using System.Runtime.CompilerServices;
