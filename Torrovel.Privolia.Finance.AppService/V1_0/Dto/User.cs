/*
 * Holds only an integer Id behind a parameterless constructor.
 */
namespace Torrovel.Privolia.Finance.AppService.V1_0.Dto
{
    public class User
    {
        public User() { }
        public int Id { get; set; }
    }
}
