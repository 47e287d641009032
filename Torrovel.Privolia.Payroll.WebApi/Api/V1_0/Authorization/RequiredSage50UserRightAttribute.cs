/*
 * Declares an attribute tagging a class or method with user rights, held in a private list filled
 * from the constructor arguments.
 */
namespace Torrovel.Privolia.Payroll.WebApi.Api.V1_0.Authorization
{
    using System;
    using System.Collections.Generic;
    using Torrovel.Privolia.Payroll.AppService.V1_0.Dto;

    /// <summary>
    /// Several instances may stack; subclasses do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Method, Inherited=false, AllowMultiple=true)]
    public class RequiredSage50UserRightAttribute : Attribute
    {
        private readonly List<UserRight> userRights = new List<UserRight>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredSage50UserRightAttribute"/> class.
        /// </summary>
        /// <param name="userRights">UserRights</param>
        public RequiredSage50UserRightAttribute(params UserRight[] userRights)
        {
            // With no arguments the list stays empty.
            this.userRights.AddRange(userRights);
        }
    }
}
