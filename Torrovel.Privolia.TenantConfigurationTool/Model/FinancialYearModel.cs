/*
 * Holds one financial year's identifier and the directory paths for its finance and salary data.
 * The copy constructor copies all three strings, and two getters turn each path into a
 * DirectoryInfo, or null when the path is empty.
 */
using System.IO;

namespace Torrovel.Privolia.TenantConfigurationTool.Model
{
    public class FinancialYearModel
    {
        public string FinancialYearID { get; set; } = string.Empty;
        public string FinanceDataFilesystemLocation { get; set; } = string.Empty;
        public string SalaryDataFilesystemLocation { get; set; } = string.Empty;

        public FinancialYearModel()
        {
        }

        public FinancialYearModel(FinancialYearModel financialYearModel)
        {
            FinancialYearID = financialYearModel.FinancialYearID;
            FinanceDataFilesystemLocation = financialYearModel.FinanceDataFilesystemLocation;
            SalaryDataFilesystemLocation = financialYearModel.SalaryDataFilesystemLocation;
        }

        /// <summary>
        /// A new DirectoryInfo is built on every read and nothing checks that the directory exists,
        /// so callers must handle both a null result and a missing folder.
        /// </summary>
        public DirectoryInfo? FinanceDataFilesystemLocationDirectoryInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(FinanceDataFilesystemLocation))
                {
                    return new DirectoryInfo(FinanceDataFilesystemLocation);
                }

                return null;
            }
        }

        public DirectoryInfo? SalaryDataFilesystemLocationDirectoryInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(SalaryDataFilesystemLocation))
                {
                    return new DirectoryInfo(SalaryDataFilesystemLocation);
                }

                return null;
            }
        }
    }
}
