/*
 * Groups the four strategy objects that make up one policy. The copy constructor duplicates the
 * selection, placement and indeterminacy objects through their own copy constructors but shares
 * the entropy-rate object. ToString joins all four on separate lines.
 */
namespace Libra.Core
{
  public class Policy // keeps track of policy 
  {
    internal ForceIndeterminacies forceI;
    internal ForceSetSelection forceS;
    internal NodePlacement nodeP;
    internal EntropyRate entR;

    internal Policy(ForceSetSelection forceSObj, NodePlacement nodePObj, ForceIndeterminacies forceIObj, EntropyRate entropyRate)
    {
      forceS = forceSObj;
      nodeP = nodePObj;
      forceI = forceIObj;
      entR = entropyRate;
    }

    internal Policy(Policy policy_to_copy) //copycat
    {
      forceS = new ForceSetSelection(policy_to_copy.forceS);
      nodeP = new NodePlacement(policy_to_copy.nodeP);
      forceI = new ForceIndeterminacies(policy_to_copy.forceI);
      entR = policy_to_copy.entR;
    }

    public override string ToString()
    {
      return entR.ToString() + ",\n" + forceS.ToString() + ",\n" + nodeP.ToString() + ",\n" + forceI.ToString();
    }
  }
}
