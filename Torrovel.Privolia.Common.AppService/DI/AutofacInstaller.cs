/*
 * Registers with the Autofac builder every type in the Torrovel.Privolia.Common.AppService
 * assembly whose name ends in AppService, exposed under each interface it implements.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;

namespace Torrovel.Privolia.Common.AppService.DI
{
    public class AutofacInstaller
    {
        public static void ConfigureDependencyInjection(ContainerBuilder builder, string databaseVersion)
        {
            var assembly = Assembly.Load(new AssemblyName("Torrovel.Privolia.Common.AppService"));
            builder.RegisterAssemblyTypes(assembly)
                .Where(t => t.Name.EndsWith("AppService"))
                .AsImplementedInterfaces();
        }
    }
}
