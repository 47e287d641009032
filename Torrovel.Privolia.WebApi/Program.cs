/*
 * Builds and runs the Web API host. Configuration decides which module gets registered: the common
 * module always, and finance or payroll only when their flags are set. That flag decides both what
 * is registered in Autofac and which controller assemblies MVC scans. Errors become JSON
 * ErrorResponse bodies with a status picked from the exception type.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using FluentValidation;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Serilog;
using SignIn;
using Torrovel.Privolia.Common.WebApi.Api.V1_0.Dto;
using Torrovel.Privolia.Common.WebApi.Configuration;
using Torrovel.Privolia.Finance.WebApi.Configuration;
using Torrovel.Privolia.Payroll.WebApi.Configuration;
using Torrovel.Privolia.Shared.Configuration;
using Torrovel.Privolia.Shared.Exceptions;
using Torrovel.Privolia.Shared.Extensions;

// The licence check is always in force; no setting turns it off.
SharedWebApiConfiguration.IsLicenceCheckingEnabled = true;

var builder = WebApplication.CreateBuilder(args);
var sage50Configuration = builder.Configuration.GetSection("Sage50Configuration");
// GetValue<bool> yields false when the key is missing, so a module stays off unless it is enabled
// explicitly.
var isFinanceEnabled = builder.Configuration.GetValue<bool>("WebApiOptions:IsFinanceEnabled");
var isPayrollEnabled = builder.Configuration.GetValue<bool>("WebApiOptions:IsPayrollEnabled");

builder.Host.UseSerilog((context, logger) => logger.ReadFrom.Configuration(context.Configuration));
builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
builder.Host.ConfigureContainer<ContainerBuilder>(container =>
{
    var databaseVersion = sage50Configuration["DatabaseVersion"];
    // Every installer gets the same DatabaseVersion string from the Sage50Configuration section.
    Torrovel.Privolia.Common.AppService.DI.AutofacInstaller.ConfigureDependencyInjection(container, databaseVersion);
    if (isFinanceEnabled)
        Torrovel.Privolia.Finance.AppService.DI.AutofacInstaller.ConfigureDependencyInjection(container, databaseVersion);
    if (isPayrollEnabled)
        Torrovel.Privolia.Payroll.AppService.DI.AutofacInstaller.ConfigureDependencyInjection(container, databaseVersion);
});

// One section binds to all three options types, so they share keys.
builder.Services.Configure<Sage50CommonConfiguration>(sage50Configuration);
builder.Services.Configure<Sage50ReweConfiguration>(sage50Configuration);
builder.Services.Configure<Sage50LohnConfiguration>(sage50Configuration);

builder.Services.AddControllers().ConfigureApplicationPartManager(manager =>
{
    // Clearing first drops the default parts, so only controllers in the listed assemblies are
    // discovered.
    manager.ApplicationParts.Clear();
    // Each assembly is found through a configuration type it contains.
    manager.ApplicationParts.Add(new AssemblyPart(typeof(Sage50CommonConfiguration).Assembly));
    if (isFinanceEnabled)
        manager.ApplicationParts.Add(new AssemblyPart(typeof(Sage50ReweConfiguration).Assembly));
    if (isPayrollEnabled)
        manager.ApplicationParts.Add(new AssemblyPart(typeof(Sage50LohnConfiguration).Assembly));
});
builder.Services.AddApiVersioning(options =>
{
    options.DefaultApiVersion = new ApiVersion(1, 0);
    // Requests without a version are served as 1.0.
    options.AssumeDefaultVersionWhenUnspecified = true;
    // The controllers carry no [ApiController], so versioning must apply to every controller.
    options.UseApiBehavior = false;
});
// The signed-in identity is read through the SageCloudIdentityId claim.
builder.Services.AddAuthentication(SignInHandler.SchemeName).AddSignIn(CustomClaims.SageCloudIdentityId);
builder.Services.AddAuthorization(options =>
    options.AddPolicy("readwrite_access", policy => policy.RequireAuthenticatedUser()));

var app = builder.Build();

// Registered first, so it also catches exceptions thrown by authentication, authorization and the
// controllers.
app.UseExceptionHandler(errorApp => errorApp.Run(async context =>
{
    var exception = context.Features.Get<IExceptionHandlerFeature>()!.Error;
    // The first matching arm wins, and derived exceptions match their base arm. For example, a
    // NoDataFoundAppServiceException gives 404, while any type not listed, nor derived from one
    // that is, gives 500.
    var statusCode = exception switch
    {
        AuthenticationAppServiceException => StatusCodes.Status401Unauthorized,
        ForbiddenAppServiceException or AuthorizationAppServiceException => StatusCodes.Status403Forbidden,
        NoDataFoundAppServiceException => StatusCodes.Status404NotFound,
        AlreadyExistsAppServiceException => StatusCodes.Status409Conflict,
        ValidationException => StatusCodes.Status400BadRequest,
        _ => StatusCodes.Status500InternalServerError,
    };
    context.Response.StatusCode = statusCode;
    // The status code is repeated in the body, and the message joins the whole exception chain.
    await context.Response.WriteAsJsonAsync(new ErrorResponse { HttpStatusCode = statusCode, Message = exception.GetAllMessages() });
}));
// Authentication must come before authorization so the policy sees the signed-in user.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();
