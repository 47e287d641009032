/*
 * Checks that a Web-API license exists, using a license-service web API object obtained from the
 * service factory. The constructor points that object at an SPISecurity.config file, either in the
 * given folder or in the executing assembly's folder. A missing license raises
 * ForbiddenAppServiceException. Disposing this service also disposes the wrapped object, and only
 * the first call does so.
 */
using System;
using System.IO;
using Torrovel.Privolia.Foundation.Service;
using Torrovel.Privolia.Shared.Exceptions;

namespace Torrovel.Privolia.Shared.Sage50Services.Security;

public class Sage50LicenseService : ISage50LicenseService, IDisposable
{

		#region fields

		private readonly ILicenseServiceWebApi licenseServiceWebApi;
		private readonly string spiSecurityconfigLocation = string.Empty;

		#endregion


		#region constructors

		public Sage50LicenseService(string spiSecurityconfigLocation)
        {
            this.licenseServiceWebApi = ServiceFactoryRegistry.ServiceFactory.CreateLicenseServiceWebApi();
			// A null, empty or whitespace-only argument falls back to the folder that holds the
			// executing assembly.
			if (string.IsNullOrWhiteSpace(spiSecurityconfigLocation))
			{
				string currentDocumentationLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				this.spiSecurityconfigLocation = currentDocumentationLocation;
			}
			else
			{
				this.spiSecurityconfigLocation = spiSecurityconfigLocation;
			}

			// The file name is appended with a backslash, so a folder "D:\app" yields
			// "D:\app\SPISecurity.config".
			this.licenseServiceWebApi.SPISecurityconfigLocation = this.spiSecurityconfigLocation + "\\SPISecurity.config";
        }

        #endregion


        #region public methods

        public void CheckWebApiLicenseExists()
        {
            this.CheckLicenseExists();
        }

        #endregion


        #region private methods

        private void CheckLicenseExists()
        {
            bool hasWebApiLicense = this.licenseServiceWebApi.HasWebApiLicense;
            // If the flag is true, the method returns with no effect.
            if (!hasWebApiLicense)
            {
                throw new ForbiddenAppServiceException("No license found for the Web-API.");
            }
        }

        #endregion

        #region IDisposable

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // This flag makes repeated Dispose calls do nothing after the first one.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    ((IDisposable)this.licenseServiceWebApi).Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
        }

        #endregion
    }
