/*
 * One user-to-supplier link; inserting the same pair twice is refused.
 */
namespace MIROLIX.SGR.Entities
{
    public class Angm_UserSupplier
    {
        public string IdUser { get; set; }
        public string IdSupplier { get; set; }
    }
}
