using System;
using System.Collections.Generic;

using Torrovel.Privolia.Finance.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Finance.WebApi.Api.V1_0.Authorization
{
    /// <summary>
    /// Attribute used to define additional requirements for requesting user
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public class RequiredSage50UserRightAttribute : Attribute
    {
        /// <summary>
        /// Filled only by the constructor.
        /// </summary>
        private readonly List<UserRight> userRights = new List<UserRight>();

        /// <summary>
        /// Constructor for <c>RequiredSage50UserRightAttribute</c>
        /// </summary>
        /// <param name="userRights">Required user rights</param>
        public RequiredSage50UserRightAttribute(params UserRight[] userRights)
        {
            // With no arguments, as on the controllers here, params gives an empty array and the
            // list stays empty.
            this.userRights.AddRange(userRights);
        }
    }
}
