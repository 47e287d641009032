/*
 * Registers every type in the Torrovel.Privolia.Finance.AppService assembly whose name ends in
 * "AppService" with the Autofac builder, under all the interfaces it implements.
 */
using Autofac;
using System.Reflection;

namespace Torrovel.Privolia.Finance.AppService.DI
{
    public class AutofacInstaller
    {
        public static void ConfigureDependencyInjection(ContainerBuilder builder, string databaseVersion)
        {
            Assembly assembly = Assembly.Load(new AssemblyName("Torrovel.Privolia.Finance.AppService"));

            builder.RegisterAssemblyTypes(assembly)
                .Where(t => t.Name.EndsWith("AppService"))
                .AsImplementedInterfaces();
        }
    }
}
