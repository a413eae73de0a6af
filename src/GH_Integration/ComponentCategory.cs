/*
 * Names six categories used to group the integration's components.
 */
namespace Libra.GH_Integration
{
    public enum ComponentCategory : byte
    {
        Domain,
        Forces,
        IsoVist,
        Model,
        Transform,
        Xploration
    }
}
