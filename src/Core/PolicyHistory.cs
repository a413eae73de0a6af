using Rhino.Geometry;
namespace Libra.Core
{
  /// <summary>
  /// Represents a history of forces, points, entropies, and maintains all the elements of Policy class
  /// </summary>
  internal class PolicyHistory : Policy
  {
    private ForceSet _actual_forceset;
    private Point3d _actual_point;
    private EntropyRate _actual_entR;
      
    /// <summary>
    /// The base constructor takes the policy, and the force set, point and entropy rate applied at
    /// this step are stored next to it. The getters return these values as they were passed in.
    /// </summary>
    internal PolicyHistory(Policy policy,ForceSet actual_forceset, Point3d actual_point, EntropyRate actual_entropy) : base(policy)
    {
      _actual_forceset = actual_forceset;
      _actual_point = actual_point;
      _actual_entR = actual_entropy;
    }

    public ForceSet Forceset
    {
      get
      {
        return this._actual_forceset;
      }
    }

    public Point3d Point
    {
      get
      {
        return this._actual_point;
      }
    }
    
    public EntropyRate EntR_Applied
    {
      get
      {
        return this._actual_entR;
      }
    }
  }

}
