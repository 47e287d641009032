/*
 * Marks a controller class or action with the user rights it requires, copying any number of
 * rights, including none, into a private list when constructed.
 */
using System;
using System.Collections.Generic;
using Torrovel.Privolia.Common.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Common.WebApi.Api.V1_0.Authorization
{
    /// <summary>
    /// One target may carry several of these attributes, and subclasses or overriding members do
    /// not inherit them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public class RequiredSage50UserRightAttribute : Attribute
    {
        private readonly List<UserRight> userRights = new List<UserRight>();

        public RequiredSage50UserRightAttribute(params UserRight[] userRights)
        {
            this.userRights.AddRange(userRights);
        }
    }
}
