namespace Libra.Core
{
  /// <summary>
  /// Constraint can be bar lengths with a min and max, or equal bar lengths with a min and max. 
  /// </summary>
  public enum Constraint
  {
    /// <summary> Constraint is defined as bar lengths: [min,max]. </summary>
    BarLengths,

    /// <summary> Constraint is defined as bar equal lengths: [min,max]. </summary>
    EqualBarLengths,

    /// <summary> Undefined constraint. </summary>
    Undefined
  };


  /// <summary>
  /// Represents the qualitative constraints applied to the transformation.
  /// </summary>
  public class TransformationConstraint
  {
    /// <summary> The selected constraint. </summary>
    public Constraint transformationConstraint;

    /// <summary> The minimum value on the selected constraint. </summary>
    public double minimumLength;

    /// <summary> The maximum value on the selected constraint. </summary>
    public double maximumLength;

    /// <summary>
    /// No field is assigned here. Because BarLengths is the first enum member, it is the default,
    /// so this object means BarLengths [0,0] and IsNull returns false.
    /// </summary>
    internal TransformationConstraint() { }

    /// <summary>
    /// Only BarLengths and EqualBarLengths assign fields. Any other value, Undefined included,
    /// leaves the BarLengths default with both lengths at 0. The values min and max are not checked
    /// against each other.
    /// </summary>
    internal TransformationConstraint(Constraint constraint, double min, double max)
    {
      switch (constraint)
      {
        case Constraint.BarLengths:
          this.transformationConstraint = constraint;
          this.minimumLength = min;
          this.maximumLength = max;
          break;

        case Constraint.EqualBarLengths:
          this.transformationConstraint = constraint;
          this.minimumLength = min;
          this.maximumLength = max;
          break;
      }
    }

    internal TransformationConstraint(TransformationConstraint transformation_constraint_to_copy)
    {
      transformationConstraint = transformation_constraint_to_copy.transformationConstraint;
      minimumLength = transformation_constraint_to_copy.minimumLength;
      maximumLength = transformation_constraint_to_copy.maximumLength;
    }

    /// <summary>
    /// This is true only when Undefined has been assigned to the field directly, because neither
    /// constructor ever stores it.
    /// </summary>
    internal bool IsNull()
    {
      return transformationConstraint == Constraint.Undefined;
    }

    /// <summary>
    /// Print the name of selections as a string.
    /// </summary>
    public override string ToString()
    {
      // For Undefined, only the enum name is printed, with no range.
      string var = transformationConstraint.ToString();
      if (transformationConstraint == Constraint.BarLengths)
      {
        var += " lengths: [" + this.minimumLength.ToString() + "," + this.maximumLength.ToString() + "]";
      }
      else if (transformationConstraint == Constraint.EqualBarLengths)
      {
        var += " equal lengths: [" + this.minimumLength.ToString() + "," + this.maximumLength.ToString() + "]";
      }
      return var;
    }
    /// <summary>
    /// For entropies
    /// </summary>
    internal TransformationConstraint(int minValency, int maxValency) { }

    internal TransformationConstraint(int id) { }

    internal TransformationConstraint(EntropyRate eR) { }
  }
}
