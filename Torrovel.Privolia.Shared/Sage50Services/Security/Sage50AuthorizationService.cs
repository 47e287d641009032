using Torrovel.Privolia.Foundation.Service;
using Torrovel.Privolia.Shared.Exceptions;
using Torrovel.Privolia.Shared.MandateConfiguration.TenantConfiguration;

namespace Torrovel.Privolia.Shared.Sage50Services.Security;

/// <summary>
///   Provides the functionalities to work with the Sage 50 authorization.
/// </summary>
public class Sage50AuthorizationService : ISage50AuthorizationService, IDisposable
{
    /// <summary>
    /// The Sage 50 permission ID which grants the access to the Sage 50 REST API.
    /// </summary>
    private const string RESTMAIN = "{1D8D7B80-07CD-4B38-B696-AB9F0326F156}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the accounting.
    /// </summary>
    private const string RESTREWE = "{3B6E8FD2-2A46-45AE-B11B-D93796E3B5A2}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the middle office.
    /// </summary>
    private const string RESTREWEMANDANT = "{41ADCFA0-B543-45E8-8952-CAD9CBFE3A27}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the fiscal year.
    /// </summary>
    private const string RESTREWEMANDANTFINANCIALYEAR = "{0F2BC800-CA86-4EFC-AD85-6D883A703C4C}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the fiscal year.
    /// </summary>
    private const string RESTREWEMANDANTFINANCIALYEARLESEN = "{003FE1ED-7D0B-4AE8-B335-F38B0117B507}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the tenant.
    /// </summary>
    private const string RESTREWEMANDANTTENANT = "{E44108EA-C2CE-4CDE-8E93-A398F025E3D0}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the tenant.
    /// </summary>
    private const string RESTREWEMANDANTTENANTLESEN = "{FD15A6D8-9EFC-4C58-92A3-CA1D4170B4CF}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the ledger accounting.
    /// </summary>
    private const string RESTREWEHAUPTBUCH = "{292363D9-209B-4938-9E50-7F36DA8A9173}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the account.
    /// </summary>
    private const string RESTREWEHAUPTBUCHACCOUNT = "{B965ACA6-9060-420D-B525-A2F0B42FFC43}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the account.
    /// </summary>
    private const string RESTREWEHAUPTBUCHACCOUNTLESEN = "{2FD72F0E-BF6B-4C5F-88AD-D637321BA5CF}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the cost center / cost unit.
    /// </summary>
    private const string RESTREWEHAUPTBUCHCOSTCENTERCOSTUNIT = "{1C39A7E9-2037-4872-89AB-0B715B4D6717}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the cost center / cost unit.
    /// </summary>
    private const string RESTREWEHAUPTBUCHCOSTCENTERCOSTUNITLESEN = "{723C1C80-85E9-4561-9E9F-C9DF923F2BCB}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the currency.
    /// </summary>
    private const string RESTREWEHAUPTBUCHCURRENCY = "{E7A96B7F-A041-4372-BA85-43E9653C0F0B}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the currency.
    /// </summary>
    private const string RESTREWEHAUPTBUCHCURRENCYLESEN = "{9D571406-B5B8-4089-BE09-03F401789C44}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the exchange rate.
    /// </summary>
    private const string RESTREWEHAUPTBUCHEXCHANGERATE = "{FF9AE272-EDC4-451C-A1F8-9A2EE0AFFA54}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the exchange rate.
    /// </summary>
    private const string RESTREWEHAUPTBUCHEXCHANGERATELESEN = "{8D12061C-57C2-474C-B943-5B2AFBF6E2A3}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the ledger booking.
    /// </summary>
    private const string RESTREWEHAUPTBUCHLEDGERBOOKING = "{ECE9419C-8C9E-4083-81F1-0D16E9C0930C}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the ledger booking.
    /// </summary>
    private const string RESTREWEHAUPTBUCHLEDGERBOOKINGLESEN = "{C4090F95-8829-477A-A5E1-1E096374010D}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creating of the ledger booking.
    /// </summary>
    private const string RESTREWEHAUPTBUCHLEDGERBOOKINGERSTELLEN = "{6947862C-638A-44C9-B963-0F9F9A8DA6C3}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the tax rate.
    /// </summary>
    private const string RESTREWEHAUPTBUCHTAXRATE = "{E7ED1120-1BF9-452E-90AB-0ACCA70741BB}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the tax rate.
    /// </summary>
    private const string RESTREWEHAUPTBUCHTAXRATELESEN = "{638E4FFA-8E4D-49F6-8FDB-3D84EAD1E48C}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the sub-ledgers accounting.
    /// </summary>
    private const string RESTREWENEBENBUECHER = "{71F09F32-5069-4E42-9915-EB18EE0C5B6C}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the address.
    /// </summary>
    private const string RESTREWENEBENBUECHERADRESS = "{61292D55-898B-4DB2-83A2-B3FBEEC65DBF}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the address.
    /// </summary>
    private const string RESTREWENEBENBUECHERADRESSLESEN = "{C7DD78EA-F0FC-4D5C-AF23-99A3BD9D8B38}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creating of the address.
    /// </summary>
    private const string RESTREWENEBENBUECHERADRESSERSTELLEN = "{0B42926F-5A2D-4DAF-B7E6-2C99BC23D475}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the updating of the address.
    /// </summary>
    private const string RESTREWENEBENBUECHERADRESSAKTUALISIEREN = "{4606E219-6245-43B0-84E6-0FEEBCABCF07}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the payment term.
    /// </summary>
    private const string RESTREWENEBENBUECHERPAYMENTTERM = "{0DA41E1B-80C5-423F-A6E2-92CD931DF6D2}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the payment term.
    /// </summary>
    private const string RESTREWENEBENBUECHERPAYMENTTERMLESEN = "{ED9BAC2C-543E-40BF-870E-5039BA4C7ECB}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creditor.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITOR = "{23E869BF-CC7C-4C9D-B3B0-CDD444A4DE0A}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the creditor.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORLESEN = "{069CCA6D-45F6-44DE-868C-E763B01A9236}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creating of the creditor.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORERSTELLEN = "{CBC866F1-61CF-46E7-97FA-0EE382691BE8}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creditor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORBOOKING = "{76AFC729-7009-40A3-BA2E-1D286B7AEDCD}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the creditor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORBOOKINGLESEN = "{1215F44D-DCF2-4D12-8C31-86D0859C63F6}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creating of the creditor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORBOOKINGERSTELLEN = "{FFD620E0-1838-4626-A2F4-0B1533EC912F}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creditor payment detail.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORPAYMENTDETAIL = "{99464BEA-C264-47FC-B7D2-0CB85A5CB1B6}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the creditor payment detail.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORPAYMENTDETAILLESEN = "{C6FF68BC-801B-4577-B724-DCB6668EDE00}";

    /// <summary>
    ///   The Sage 50 permission ID which grants the access to the creating of the creditor payment detail.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORPAYMENTDETAILERSTELLEN = "{705B97A1-76B5-4E0D-843E-638F5C420907}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the updating of the creditor payment detail.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORPAYMENTDETAILAKTUALISIEREN = "{20FE8C2E-06AD-4591-AC33-658EF2D1385A}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the debtor.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTOR = "{EC14A5FD-D9E5-468F-93F8-EBAB1DD61CBB}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the debtor.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTORLESEN = "{72D5DCCE-0004-484B-91B7-1A9A78F8D2A4}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creating of the debtor.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTORERSTELLEN = "{FA146997-5477-434F-9B78-EFD06BB4DCB1}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the debtor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTORBOOKING = "{E1886101-C214-4044-B9AA-092A37972724}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the debtor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTORBOOKINGLESEN = "{A6B56469-B67F-4907-9B1C-7EEE82EB6B95}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creating of the debtor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTORBOOKINGERSTELLEN = "{5EEADF58-7934-4B32-BA2A-7F9BB9824DF8}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the dunning process.
    /// </summary>
    private const string RESTREWENEBENBUECHERMAHNVERFAHREN = "{A3FF411D-7631-4B32-B6A5-D982F37D06C5}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the dunning process.
    /// </summary>
    private const string RESTREWENEBENBUECHERMAHNVERFAHRENLESEN = "{F2005FA8-7A0A-4BD6-A0E5-C5835006DCC7}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the updating of the ledger booking.
    /// </summary>
    private const string RESTREWEHAUPTBUCHLEDGERBOOKINGAKTUALISIEREN = "{F8D6D0DD-4D15-4F8E-A485-DACAFA8B8072}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the deleting of the ledger booking.
    /// </summary>
    private const string RESTREWEHAUPTBUCHLEDGERBOOKINGENTFERNEN = "{59E81ED6-D08F-4C8C-9051-D380A50805B7}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the updating of the creditor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORBOOKINGAKTUALISIEREN = "{7E72E704-38D3-460D-8B3A-E35277562C49}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the deleting of the creditor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORBOOKINGENTFERNEN = "{BFCB7462-1ABE-4BA7-9C31-0F4ED3BDBE77}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the updating of the debtor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTORBOOKINGAKTUALISIEREN = "{5F989D48-D14F-4892-A6E7-1B8DADCA99CC}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the deleting of the debtor booking.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTORBOOKINGENTFERNEN = "{4AD69643-5455-411A-8248-AB0BAFF4CB02}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the updating of the debtor.
    /// </summary>
    private const string RESTREWENEBENBUECHERDEBTORAKTUALISIEREN = "{23511C81-86EF-452F-A6C0-6ECBC2B54C73}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the updating of the creditor.
    /// </summary>
    private const string RESTREWENEBENBUECHERCREDITORAKTUALISIEREN = "{CE34C585-DC93-4B5E-BD94-780120E920CB}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the salary.
    /// </summary>
    private const string RESTLOHN = "{7E5AEFFA-6B18-4D9A-A6B2-F6E6853D6109}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the employees.
    /// </summary>
    private const string RESTLOHNEMPLOYEES = "{9620D712-AA45-48B1-94D1-F5FC5E947EDE}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the employees.
    /// </summary>
    private const string RESTLOHNEMPLOYEESLESEN = "{E7855BD2-0D9B-427B-8017-D077AE99E1B4}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the payroll.
    /// </summary>
    private const string RESTLOHNPAYROLL = "{F1D5C782-9E0A-4DFA-B50A-E09E8DBD4094}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the reading of the payroll.
    /// </summary>
    private const string RESTLOHNPAYROLLLESEN = "{3B63B11D-8C17-44C3-8144-A710EFA022D3}";

    /// <summary>
    /// The Sage 50 permission ID which grants the access to the creating of the payroll.
    /// </summary>
    private const string RESTLOHNPAYROLLERSTELLEN = "{A3783478-A43A-4861-B786-10A0E8E1BDA8}";


    /// <summary>
    /// The authorization service.
    /// </summary>
    private readonly IAuthorizationService authorizationService;

    /// <summary>
    /// The path of the location of the SPISECURITYConf.xml file.
    /// </summary>
    private readonly string spiSecurityconfigLocation = string.Empty;


    /// <summary>
    /// Initializes a new instance of the <see cref="Sage50AuthorizationService" /> class.
    /// </summary>
    /// <param name="spiSecurityconfigLocation">
    /// The path of the location of the SPISECURITYConf.xml file;
    /// otherwise, the path of the current executable's location.
    /// </param>
    public Sage50AuthorizationService(string spiSecurityconfigLocation)
    {
        // The authorization service is created here and owned by this instance until Dispose.
        this.authorizationService = ServiceFactoryRegistry.ServiceFactory.CreateAuthorizationService();
        // A null, empty or whitespace path falls back to the directory of the executing assembly.
        if (string.IsNullOrWhiteSpace(spiSecurityconfigLocation))
        {
            string? location = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            this.spiSecurityconfigLocation = location;
        }
        else
        {
            this.spiSecurityconfigLocation = spiSecurityconfigLocation;
        }

        // The inner service must receive the resolved location before any permission is checked.
        this.authorizationService.SPISecurityconfigLocation = this.spiSecurityconfigLocation;
    }

    /// <summary>
    /// checks the authorization of the Sage 50 user based on the specified configured Sage 50 user name and
    /// Sage 50 permission.
    /// </summary>
    /// <param Name="sage50UserName">The Sage 50 user name.</param>
    /// <param Name="requiredSage50Permission">The required Sage 50 permission.</param>
    public void CheckUserPermission(string sage50UserName, Permission requiredSage50Permission)
    {
        // Throws ForbiddenAppServiceException on the first missing permission; returns normally
        // when all required ones are granted.
        CheckPermission(sage50UserName, requiredSage50Permission);
    }

    /// <summary>
    /// Checks the authorization of the Sage 50 user based on the specified configured Sage 50 user name and
    /// Sage 50 required tenant.
    /// </summary>
    /// <param name="tenantConfigurationFactory">The tenant configuration factory.</param>
    /// <param name="configFileName">Name of the configuration file.</param>
    /// <param name="sage50UserName">The user name of the Sage 50 user.</param>
    /// <param name="tenantId">The ID of the Sage 50 financial year, that the user is requesting access to.</param>
    /// <exception cref="ForbiddenAppServiceException">ForbiddenAppServiceException</exception>
    public void CheckSage50UserAccessToTenant(ITenantConfigurationFactory tenantConfigurationFactory,
        string configFileName, string sage50UserName, string tenantId)
    {
        // Only the first configuration entry with a matching tenant ID is used; the comparison is
        // ordinal and case-sensitive.
        FinancialYearConfigurationData? financialYearConfigurationData = tenantConfigurationFactory
            .ReadConfigurationFile(configFileName).FinancialYearConfigurations
            .FirstOrDefault(o => o.TenantID == tenantId);
        // An unknown tenant is reported as forbidden rather than as not found, so callers get one
        // kind of failure for both cases.
        if (financialYearConfigurationData == null)
        {
            throw new ForbiddenAppServiceException("Tenant not found.");
        }

        // The rule is: Allow with an empty user list admits everyone; otherwise only listed users
        // are admitted, even under Allow.
        Policy policy = financialYearConfigurationData.DefaultPolicy;
        var users = financialYearConfigurationData.AllowedUsers;

        // For example Allow with users ["a"] admits only "a", while Allow with no users admits
        // anyone.
        if (policy == Policy.Allow && !users.Any())
        {
            return;
        }

        // Membership is an exact match on the user name as passed in.
        if (users.Contains(sage50UserName))
        {
            return;
        }

        // Any other policy with a non-matching user ends here.
        throw new ForbiddenAppServiceException($"User '{sage50UserName}' is not authorized to access tenant '{tenantId}'.");
    }

    /// <summary>
    /// Checks the authorization of the Sage 50 user based on the specified configured Sage 50 user name and
    /// Sage 50 permission.
    /// </summary>
    /// <param Name="sage50UserName">The Sage 50 user name.</param>
    /// <param Name="requiredSage50Permission">The required Sage 50 permission.</param>
    private void CheckPermission(string sage50UserName, Permission requiredSage50Permission)
    {
        // The inner service checks rights for its current user, so it is switched to the requested
        // user before any check.
        if (authorizationService.UserName != sage50UserName)
        {
            authorizationService.UserName = sage50UserName;
        }

        // Each permission requires the whole chain of parent rights, from the REST API right down
        // to the specific action; checks stop at the first missing one with an exception.
        switch (requiredSage50Permission)
        {
            
            // Financial-year reading requires the REST API, finance and mandate rights, then the
            // financial-year area and its reading right.
            case Permission.FinancialyearReading:
                CheckUserPermissionMandanteFinancialyear(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEMANDANTFINANCIALYEAR, "Finacialyear");
                CheckUserPermission(sage50UserName, RESTREWEMANDANTFINANCIALYEARLESEN, "Finacialyear reading");
                break;

            // Tenant reading shares the mandate parent chain with financial-year reading.
            case Permission.TenantReading:
                CheckUserPermissionMandanteFinancialyear(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEMANDANTTENANT, "Tenant");
                CheckUserPermission(sage50UserName, RESTREWEMANDANTTENANTLESEN, "Tenant reading");
                break;
            
            // Ledger-based cases all require the REST API, finance and ledger accounting rights
            // first.
            case Permission.AccountReading:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHACCOUNT, "Account");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHACCOUNTLESEN, "Account reading");
                break;
            
            case Permission.CostCenterCostUnitReading:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHCOSTCENTERCOSTUNIT, "CostCenterCostUnit");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHCOSTCENTERCOSTUNITLESEN, "CostCenterCostUnit reading");
                break;
            
            case Permission.CurrencyReading:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHCURRENCY, "Currency");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHCURRENCYLESEN, "Currency reading");
                break;
            
            case Permission.ExchangerateReading:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHEXCHANGERATE, "Exchangerate");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHEXCHANGERATELESEN, "Exchangerate reading");
                break;
            
            case Permission.LedgerBookingReading:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHLEDGERBOOKING, "Ledgerbooking");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHLEDGERBOOKINGLESEN, "Ledgerbooking reading");
                break;
            
            // Creating a ledger booking needs the booking area right as well as the create right;
            // reading alone is not implied.
            case Permission.LedgerBookingCreating:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHLEDGERBOOKING, "Ledgerbooking");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHLEDGERBOOKINGERSTELLEN, "Ledgerbooking creating");
                break;

            case Permission.TaxrateReading:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHTAXRATE, "Taxrate");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHTAXRATELESEN, "Taxrate reading");
                break;

            // Sub-ledger cases all require the REST API, finance and sub-ledger accounting rights
            // first.
            case Permission.AddressReading:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERADRESS, "Adress");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERADRESSLESEN, "Adress reading");
                break;
            
            case Permission.AddressCreating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERADRESS, "Adress");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERADRESSERSTELLEN, "Adress creating");
                break;
            
            case Permission.AddressUpdating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERADRESS, "Adress");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERADRESSAKTUALISIEREN, "Adress updating");
                break;
            
            case Permission.PaymentTermReading:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERPAYMENTTERM, "PaymentTerm");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERPAYMENTTERMLESEN, "PaymentTerm reading");
                break;
            
            case Permission.DebtorReading:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTOR, "Debtor");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORLESEN, "Debtor reading");
                break;
            
            case Permission.DebtorCreating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTOR, "Debtor");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORERSTELLEN, "Debtor Creating");
                break;
            
            case Permission.DebtorBookingReading:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORBOOKING, "DebtorBooking");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORBOOKINGLESEN, "DebtorBooking reading");
                break;
            
            case Permission.DebtorBookingCreating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORBOOKING, "DebtorBooking");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORBOOKINGERSTELLEN, "DebtorBooking creating");
                break;
            
            case Permission.CreditorReading:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITOR, "Creditor");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORLESEN, "Creditor reading");
                break;
            
            case Permission.CreditorCreating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITOR, "Creditor");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORERSTELLEN, "Creditor creating");
                break;
            
            case Permission.CreditorBookingReading:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORBOOKING, "CreditorBooking");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORBOOKINGLESEN, "CreditorBooking reading");
                break;
            
            case Permission.CreditorBookingCreating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORBOOKING, "CreditorBooking");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORBOOKINGERSTELLEN, "CreditorBooking creating");
                break;
            
            case Permission.CreditorPaymentDetailReading:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORPAYMENTDETAIL, "CreditorPaymentDetail");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORPAYMENTDETAILLESEN, "CreditorPaymentDetail reading");
                break;
            
            case Permission.CreditorPaymentDetailCreating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORPAYMENTDETAIL, "CreditorPaymentDetail");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORPAYMENTDETAILERSTELLEN, "CreditorPaymentDetail creating");
                break;
            
            case Permission.CreditorPaymentDetailUpdating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORPAYMENTDETAIL, "CreditorPaymentDetail");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORPAYMENTDETAILAKTUALISIEREN, "CreditorPaymentDetail updating");
                break;
            
            case Permission.ReminderReading:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERMAHNVERFAHREN, "Reminder");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERMAHNVERFAHRENLESEN, "Reminder reading");
                break;
            
            // Employee and payroll cases use the salary chain instead of the finance chain.
            case Permission.EmployeesReading:
                CheckUserPermissionEmployees(sage50UserName);
                CheckUserPermission(sage50UserName, RESTLOHNEMPLOYEESLESEN, "Employees reading");
                break;

            case Permission.PayrollReading:
                CheckUserPermissionPayroll(sage50UserName);
                CheckUserPermission(sage50UserName, RESTLOHNPAYROLLLESEN, "Payroll reading");
                break;

            case Permission.PayrollCreating:
                CheckUserPermissionPayroll(sage50UserName);
                CheckUserPermission(sage50UserName, RESTLOHNPAYROLLERSTELLEN, "Payroll creating");
                break;

            // Update and delete follow the same pattern: parent chain, area right, then the
            // specific action right.
            case Permission.LedgerBookingUpdating:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHLEDGERBOOKING, "Ledgerbooking");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHLEDGERBOOKINGAKTUALISIEREN, "Ledgerbooking updating");
                break;

            case Permission.LedgerBookingDeleting:
                CheckUserPermissionLedgeraccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHLEDGERBOOKING, "Ledgerbooking");
                CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCHLEDGERBOOKINGENTFERNEN, "Ledgerbooking deleting");
                break;

            case Permission.CreditorBookingUpdating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORBOOKING, "CreditorBooking");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORBOOKINGAKTUALISIEREN, "CreditorBooking updating");
                break;

            case Permission.CreditorBookingDeleting:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORBOOKING, "CreditorBooking");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORBOOKINGENTFERNEN, "CreditorBooking deleting");
                break;

            case Permission.DebtorBookingUpdating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORBOOKING, "DebtorBooking");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORBOOKINGAKTUALISIEREN, "DebtorBooking updating");
                break;

            case Permission.DebtorBookingDeleting:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORBOOKING, "DebtorBooking");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORBOOKINGENTFERNEN, "DebtorBooking deleting");
                break;

            case Permission.DebtorUpdating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTOR, "Debtor");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERDEBTORAKTUALISIEREN, "Debtor updating");
                break;

            case Permission.CreditorUpdating:
                CheckUserPermissionSubLedgersaccounting(sage50UserName);
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITOR, "Creditor");
                CheckUserPermission(sage50UserName, RESTREWENEBENBUECHERCREDITORAKTUALISIEREN, "Creditor updating");
                // An enum value with no case passes without any check and without an exception.
                break;
        }
    }

    /// <summary>
    /// Parent chain for tenant and financial-year access; order decides which missing right is
    /// named in the error.
    /// </summary>
    private void CheckUserPermissionMandanteFinancialyear(string sage50UserName)
    {
        CheckUserPermission(sage50UserName, RESTMAIN, "Rest-API");
        CheckUserPermission(sage50UserName, RESTREWE, "Finance");
        CheckUserPermission(sage50UserName, RESTREWEMANDANT, "Mandate and Financialyear");
    }

    /// <summary>
    /// Parent chain shared by all ledger accounting permissions.
    /// </summary>
    private void CheckUserPermissionLedgeraccounting(string sage50UserName)
    {
        CheckUserPermission(sage50UserName, RESTMAIN, "Rest-API");
        CheckUserPermission(sage50UserName, RESTREWE, "Finance");
        CheckUserPermission(sage50UserName, RESTREWEHAUPTBUCH, "Ledger accounting");
    }

    /// <summary>
    /// Parent chain shared by all sub-ledger accounting permissions.
    /// </summary>
    private void CheckUserPermissionSubLedgersaccounting(string sage50UserName)
    {
        CheckUserPermission(sage50UserName, RESTMAIN, "Rest-API");
        CheckUserPermission(sage50UserName, RESTREWE, "Finance");
        CheckUserPermission(sage50UserName, RESTREWENEBENBUECHER, "Sub-ledgers accounting");
    }

    /// <summary>
    /// Parent chain for employee access, under the salary right rather than finance.
    /// </summary>
    private void CheckUserPermissionEmployees(string sage50UserName)
    {
        CheckUserPermission(sage50UserName, RESTMAIN, "Rest-API");
        CheckUserPermission(sage50UserName, RESTLOHN, "Salary");
        CheckUserPermission(sage50UserName, RESTLOHNEMPLOYEES, "Employees");
    }

    /// <summary>
    /// Parent chain for payroll access, under the salary right rather than finance.
    /// </summary>
    private void CheckUserPermissionPayroll(string sage50UserName)
    {
        CheckUserPermission(sage50UserName, RESTMAIN, "Rest-API");
        CheckUserPermission(sage50UserName, RESTLOHN, "Salary");
        CheckUserPermission(sage50UserName, RESTLOHNPAYROLL, "Payroll");
    }

    /// <summary>
    /// Checks one permission ID for the inner service's current user; the user name and label are
    /// used only in the error message.
    /// </summary>
    private void CheckUserPermission(string sage50UserName, string sage50PermissionId, string permissionInformation)
    {
        // Relies on the inner service's user having been set by CheckPermission beforehand.
        if (!authorizationService.IsAuthorized(sage50PermissionId))
        {
            throw new ForbiddenAppServiceException(
                string.Format(
                    "The ONE 50 user '{0}' has not the permission '{1}'.",
                    sage50UserName,
                    permissionInformation));
        }
    }

    #region IDisposable Support
    private bool disposedValue = false; // To detect redundant calls

    /// <summary>
    /// Standard dispose pattern; the flag ensures the owned authorization service is disposed at
    /// most once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                authorizationService.Dispose();
            }

            disposedValue = true;
        }
    }
    #endregion

    /// <summary>
    /// No finalizer exists, so only this explicit call releases the authorization service.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
    }
}
