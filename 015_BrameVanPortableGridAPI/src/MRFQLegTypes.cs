/*
 * Enumerates MRFQ leg types; None is zero, so it is the default value.
 */
namespace BrameVan.Portable.GridAPI
{
  public enum MRFQLegTypes
  {
    None, Near, Far
  }
}
