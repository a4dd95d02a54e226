/*
 * Declares a public controller type with no fields, methods or explicit constructor, so it holds
 * no state.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Principal;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{    
    public class SharedLookupController
    {
        
    }
}
