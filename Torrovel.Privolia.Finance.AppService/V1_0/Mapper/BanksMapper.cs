using Torrovel.Privolia.Finance.AppService.V1_0.Dto;
using Sesam.Business.Domain;

namespace Torrovel.Privolia.Finance.AppService.V1_0.Mapper;

/// <summary>
/// This clas wraps the mapper methods for a <see cref="Bank"/> domain object.
/// </summary>
public static class BanksMapper
{
    /// <summary>
    /// Create a <see cref="BankDto"/> from the provided <see cref="Bank"/>
    /// </summary>
    /// <param name="bank">The bank to create the dto from</param>
    /// <returns>An initialized dto object.</returns>
    public static BankDto ToBankDto(this Bank bank)
    {
        // Field names change between the stored bank and the dto, for example BankKto becomes
        // BankAccount and BankIdNeu becomes NewBankId; the four address lines keep their order.
        return new BankDto
        {
            BankId = bank.BankId,
            BankAccount = bank.BankKto,
            BankAddress1 = bank.BankZeile1,
            BankAddress2 = bank.BankZeile2,
            BankAddress3 = bank.BankZeile3,
            BankAddress4 = bank.BankZeile4,
            Swift = bank.Swift,
            NewBankId = bank.BankIdNeu,
            HeadquartersId = bank.HqId
        };
    }
}
