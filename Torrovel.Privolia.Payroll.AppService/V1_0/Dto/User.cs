namespace Torrovel.Privolia.Payroll.AppService.V1_0.Dto
{
    /// <summary>
    /// Dto representing the operator who wants to connect to Webservice.
    /// </summary>
    /// <remarks>
    /// Version V1_0
    /// </remarks>
    public class User
    {
        /// <summary>
        /// Unique Id determinated by the process responsible for authentication.
        /// </summary>
        public int Id { get; set; }
    }
}
