namespace Libra.Core
{
    /// <summary>
    /// Backed by a byte; member order fixes the underlying values, so inserting members shifts
    /// those values.
    /// </summary>
    public enum EdgeType : byte
    {
        Bar_Double,
        Force_Single,
        Force_Double
    }

    public enum DiagramType : byte
    {
        FormDiagram,
        TopoDiagram,
        ForceDiagram
    }

    public enum EntropyRate : byte
    {
        Converge,
        Stagnate,
        Diverge,
        ForcesToCable,
        ForcesToBar,
        ConvergeTriangulate,
        /// <summary>
        /// Undefined marks a rule that has not been set; it comes last here and in the enums below,
        /// but for TopologicalConfiguration, where Any follows it.
        /// </summary>
        Undefined
    }

    public enum ForceIndeterminaciesRule : byte
    {
        Random,
        UserDefinedMagnitude,
        Undefined
    }

    public enum ForceSelectionRule : byte
    {
        Random,
        ProximityToUserSelectedPoint,
        MinMagnitude,
        MaxMagnitude,
        Oldest,
        Newest,
        Closest,
        Furthest,
        ClosestToDomainCentroid,
        FurthestToDomainCentroid,
        ClosestToPtCloud,
        FurthestToPtCloud,
        ClosestToBoundary,
        FurthestToBoundary,
        UserSelectedSet,
        Undefined
    }

    public enum ForceSetType : byte
    {
        Monomial,
        Binomial,
        Trinomial,
        Undefined
    }

    public enum NodePlacementRule : byte
    {
        Random,
        UserSelectedParam,
        UserSelectedPt,
        Undefined
    }

    public enum Side : byte
    {
        Left_Inside,
        Right_Outside,
        InBetween_On
    }

    public enum TopologicalConfiguration : byte
    {
        Inbetween,
        Peripheral,
        Central,
        AlignedForces,
        Undefined,
        /// <summary>
        /// Any configuration, for sets that no generator of a single configuration builds.
        /// </summary>
        Any
    }
}
