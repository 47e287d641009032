/*
 * Registers application-service classes from one assembly with an Autofac container builder.
 */
using Autofac;
using System.Reflection;

namespace Torrovel.Privolia.Payroll.AppService.DI
{
    public class AutofacInstaller
    {
        public static void ConfigureDependencyInjection(ContainerBuilder builder, string databaseVersion)
        {
            Assembly assembly = Assembly.Load("Torrovel.Privolia.Payroll.AppService");

            // Only types whose name ends in AppService qualify, and each resolves through the
            // interfaces it implements, not its own class.
            builder.RegisterAssemblyTypes(assembly)
                .Where(t => t.Name.EndsWith("AppService"))
                .AsImplementedInterfaces();
        }
    }
}
