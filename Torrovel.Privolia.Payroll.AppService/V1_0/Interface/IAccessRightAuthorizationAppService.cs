using System.Collections.Generic;
using Torrovel.Privolia.Payroll.AppService.V1_0.Dto;

namespace Torrovel.Privolia.Payroll.AppService.V1_0.Interface;

/// <summary>
/// Answers per user within one tenant. Several rights travel as a sequence, not as an OR-combined
/// UserRight, because the enum values are not distinct bits.
/// </summary>
public interface IAccessRightAuthorizationAppService
{
    /// <summary>
    /// Check if a user has the necessary access right (UserRight).
    /// E.g. check if user has access to files etc.
    /// </summary>
    /// <param name="userRight">The required access right.</param>
    bool HasUserAccess(string userId, string tenantId, Dto.UserRight userRight);

    /// <summary>
    /// Checks if user has needed access rights (UserRight, flags combination).
    /// E.g. check if user has access to files etc.
    /// </summary>
    /// <param name="userRights">The required access rights.</param>
    bool HasUserAccess(string userId, string tenantId, IEnumerable<Dto.UserRight> userRights);

}
