using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Cytarel.Core.WebApi.AppServices.Common.V1_0;
using Cytarel.Core.WebApi.Dtos.Common.V1_0;
using Torrovel.Privolia.Common.AppService.V1_0.Mapper;
using Torrovel.Privolia.Common.AppService.V1_0.Validator;
using Torrovel.Privolia.Shared;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;
using Torrovel.Privolia.Shared.Sage50Services.Rewe;
using Torrovel.Privolia.Shared.Sage50Services.Security;

namespace Torrovel.Privolia.Common.AppService.V1_0;

/// <summary>
/// AddressAppService
/// </summary>
public class AddressAppService : AppServiceBase, IAddressAppService
{
  /// <summary>
  /// Initializes a new instance of the <see cref="AddressAppService" /> class.
  /// </summary>
  public AddressAppService()
      : base(TenantConfigurationFactoryRegistry.TenantConfigurationFactory)
  { }

  /// <summary>
  /// Initializes a new instance of the <see cref="AddressAppService" /> class.
  /// </summary>
  /// <param name="sesamDalService">The sesam dal service.</param>
  /// <param name="sage50Service">The privolia service.</param>
  /// <param name="tenantConfigurationFactory">The tenant configuration factory service</param>
  public AddressAppService(ISesamDalService sesamDalService, ISage50Service sage50Service, ITenantConfigurationFactory tenantConfigurationFactory)
      : base(sesamDalService, sage50Service, tenantConfigurationFactory)
  { }

  /// <summary>
  /// Creates the specified addresses.
  /// </summary>
  /// <param name="authId">Authentification Id</param>
  /// <param name="tenantId">The tenant id.</param>
  /// <param name="financialYearId">The accounting year id.</param>
  /// <param name="addresses">The addresses.</param>
  /// <returns></returns>
  /// <exception cref="ValidationException">Missing addresses</exception>
  public IEnumerable<Address> Create(string authId, string tenantId, string financialYearId, IEnumerable<Address> addresses)
  {
    if (addresses == null || addresses.Count() == 0 || addresses.Where(item => item == null).Any())
      throw new FluentValidation.ValidationException("Missing addresses");

    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.AddressCreating, tenantId, financialYearId);

    var validator = new AddressValidator();
    addresses.ToList().ForEach(item => validator.ValidateAndThrow(item));

    var sesamAddresses = addresses.Select(item => AddressMapper.ToAdresse(item)).ToList();
    SesamDalService.AdresseCreate(financeDataLocation!.FullName, sesamAddresses);

    return addresses;
  }

  /// <summary>
  /// Gets all addresses
  /// </summary>
  /// <returns></returns>
  public IEnumerable<Address> GetAll(string authId, string tenantId, string financialYearId, int limit, int offset, string orderBy)
  {
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.AddressReading, tenantId, financialYearId);
    var addresses = SesamDalService.AdresseFindAll(financeDataLocation!.FullName, limit, offset, AddressMapper.ToColumnName(orderBy));
    return addresses.Select(item => AddressMapper.ToAddress(item));
  }

  /// <summary>
  /// Gets the address specified by id. 
  /// </summary>
  /// <param name="authId">Authentification Id</param>
  /// <param name="tenantId">The tenant id.</param>
  /// <param name="financialYearId">The accounting year id.</param>
  /// <param name="addressId">The address id.</param>
  /// <returns></returns>
  public Address? GetById(string authId, string tenantId, string financialYearId, string addressId)
  {
    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.AddressReading, tenantId, financialYearId);
    var address = SesamDalService.AdresseFindByID(financeDataLocation!.FullName, addressId);
    if (address == null)
      return null;

    return AddressMapper.ToAddress(address);
  }

  /// <summary>
  /// Updates the specified addresses.
  /// </summary>
  /// <param name="authId">Authentification Id</param>
  /// <param name="tenantId">The tenant id.</param>
  /// <param name="financialYearId">The accounting year id.</param>
  /// <param name="addresses">The addresses.</param>
  /// <returns></returns>
  public IEnumerable<Address> Update(string authId, string tenantId, string financialYearId, IEnumerable<Address> addresses)
  {
    if (addresses == null || !addresses.Any() || addresses.Where(item => item == null).Any())
      throw new FluentValidation.ValidationException("Missing addresses");

    var financeDataLocation = CheckSage50UserSecurityAndLicense(authId, Permission.AddressUpdating, tenantId, financialYearId);

    var validator = new AddressValidator();
    addresses.ToList().ForEach(item => validator.ValidateAndThrow(item));

    var sesamAddresses = addresses.Select(item => AddressMapper.ToAdresse(item)).ToList();
    // read the addresses in order to populate sesam domain objects with revision and recordid which are mandatory for update operations
    var existingAdresses = SesamDalService.AdresseFindByID(financeDataLocation!.FullName, sesamAddresses.Select(o => o.AdresseID));
    foreach (var adresse in sesamAddresses)
    {
      adresse.RecordId = existingAdresses.FirstOrDefault(o => o.AdresseID == adresse.AdresseID)?.RecordId ?? adresse.RecordId;
      adresse.Revision = existingAdresses.FirstOrDefault(o => o.AdresseID == adresse.AdresseID)?.Revision ?? adresse.Revision;
    }
    SesamDalService.AdresseUpdate(financeDataLocation!.FullName, sesamAddresses);

    return addresses;
  }

}
