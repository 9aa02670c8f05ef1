/*
 * Pairs a resource ID with a name.
 */
namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class ModelMenu
    {
        public int ResourceId { get; set; }
        public string Name { get; set; }
    }
}
