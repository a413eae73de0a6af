/*
 * Wraps a Libra Model as Grasshopper goo so that it can pass between components, be duplicated and
 * cast, and be stored in a document. Every path that takes a model in or hands one out goes
 * through Copy, so the held instance is not shared with the caller. The one exception is the Model
 * constructor, which stores its argument as it is. Write stores only a non-empty ModelWithDomain:
 * its current state, plus the initial forces, design domain, policy steps and per-step force
 * vectors. Read ignores the stored state and rebuilds the model by adding the initial forces to an
 * empty ModelWithDomain and replaying each policy step on a copy of it.
 */
namespace Libra.GH_Integration;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Libra.Core;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Goo whose Value is a Model. IsValid, IsValidWhyNot, Duplicate, ToString and Write all branch on
/// Value.IsEmpty() to tell an empty model from one with content.
/// </summary>
public class ModelGoo : GH_Goo<Model>
{
    #region Declartions

    /// <summary>
    /// Starts from a new Model rather than null, so members that call Value.IsEmpty() have an
    /// instance to work on.
    /// </summary>
    public ModelGoo() : base()
    {
        this.Value = new Model();
    }
    /// <summary>
    /// Passes the given model straight to the base constructor without going through Copy, so this
    /// goo and the caller refer to the same instance.
    /// </summary>
    public ModelGoo(Model model) : base(model){}

    /// <summary>
    /// Gives this goo its own instance, copied through Copy, rather than the other goo's model.
    /// </summary>
    public ModelGoo(ModelGoo other_model)
    {
        this.Value = Copy(other_model.Value);
    }

    /// <summary>
    /// A copy through the model's own copy constructor.
    /// </summary>
    private static Model Copy(Model model)
    {
        // The runtime type is checked first because new Model(model) on a ModelWithDomain would
        // give a plain Model, and Write stores nothing for a model that is not a ModelWithDomain.
        return model is ModelWithDomain withDomain ? new ModelWithDomain(withDomain) : new Model(model);
    }

    /// <summary>
    /// Works like the copy constructor applied to this goo: the result holds a copy of Value,
    /// whether Value is a ModelWithDomain or a plain Model.
    /// </summary>
    public ModelGoo DuplicateModelWithDomain()
    {
        return new ModelGoo(this);
    }

    public override bool IsValid
    {
        get
        {
            // Valid exactly when the model is not empty; what counts as empty is decided by
            // Model.IsEmpty.
            return !this.Value.IsEmpty();
        }
    }
    public override string IsValidWhyNot
    {
        get
        {
            // Mirrors IsValid: an empty model gives the message, and any other model gives an
            // empty string, meaning there is no reason to report.
            if (this.Value.IsEmpty())
                return "Missing ModelWithDomain instance";
            else
                return string.Empty;
        }
    }
    public override string TypeDescription
    {
        get
        {
            return "A model with domain";
        }
    }
    public override string TypeName
    {
        get
        {
            return "ModelWithDomain";
        }
    }

    public override IGH_Goo Duplicate()
    {
        // An empty model is not copied; the default constructor supplies a fresh goo holding a new
        // Model instead.
        if (this.Value.IsEmpty())
            return new ModelGoo();
        else
            return new ModelGoo(Copy(this.Value));
    }

    public override string ToString()
    {
        // Returns null, not an empty string, for an empty model; a non-empty model uses its own
        // ToString.
        if (this.Value.IsEmpty())
            return null;
        else
            return this.Value.ToString();
    }

    public override bool CastFrom(object source)
    {
        // Null is rejected before the type test; the as cast below would give null anyway, so this
        // check only returns earlier.
        if (source == null)
        {
            return false;
        }

        //From Model
        Model tmp = source as Model;
        // Any Model, including a ModelWithDomain, is accepted and copied through Copy, which keeps
        // the subtype and leaves the source with its own instance. Anything else, including a
        // ModelGoo passed as source, makes the as cast give null and is refused.
        if (tmp != null)
        {
            this.Value = Copy(tmp);
            return true;
        }

        return false;
    }
    /// <summary>
    /// Any target type the held model can be assigned to receives a duplicate, keeping the held
    /// model private to this goo.
    /// </summary>
    public override bool CastTo<TQ>(ref TQ target)
    {
        // IsAssignableFrom is tested against the runtime type of Value, not against Model. With
        // Value a ModelWithDomain, a TQ of Model, ModelWithDomain or object succeeds, while a TQ
        // of ModelGoo fails and leaves target unchanged.
        System.Type type = typeof(TQ);

        if (type.IsAssignableFrom(this.Value.GetType()))
        {
            // C# allows no direct conversion from Model to an unconstrained type parameter, so the
            // copy is cast to object first.
            target = (TQ)(object)Copy(this.Value);
            return true;
        }

        return false;
    }


    #endregion

    #region Serialization

    /// <summary>
    /// Stores the model under flat keys, with per-item values indexed by position i. Sections are
    /// written in this order: model id, nodes, bars, forces, design domain, temp indices, initial
    /// forces, policies history and forces history. Returns true even when nothing is written.
    /// </summary>
    public override bool Write(GH_IWriter writer)
    {
        // An empty model writes no keys at all; Read then gives an empty model.
        if (this.Value is ModelWithDomain model && !model.IsEmpty())
        {
            //Model basics
            writer.SetInt32("Model_Id", model.Id);
            
            //--Nodes
            RealNumericNode[] nodes = model.NodesInFormDiagram;
            // The node, bar and force counts are written even when they are zero. The temp,
            // initial force, policy and history sections further down write their count only when
            // there is something to store.
            writer.SetInt32("NumericNodesCount", nodes.Length);
            // Nodes, bars and forces are written as they stand, indexed by position i. Read builds
            // them again from the initial forces and the history, so it does not read these keys.
            if (nodes.Length > 0)
            {
                for (int i = 0; i < nodes.Length; i++)
                {
                    RealNumericNode item = nodes[i];
                    // A node's id and its array position may differ; the id is stored as a value
                    // and the position i as the key index.
                    writer.SetInt32("NumericNode_Id", i, item.Id);
                    writer.SetString("NumericNode_Name", i, item.Name);
                    writer.SetDoubleArray("NumericNode_Coord", i, new double[] { item.Coord.X, item.Coord.Y, item.Coord.Z }); //Point3d doesn't implement ISerializable ... so cannot be serialised in formatter by default...
                }
            }

            //--Bars
            writer.SetInt32("BarsCount", model.Bars.Length);
            if (model.Bars.Length > 0)
            {
                for (int i = 0; i < model.Bars.Length; i++)
                {
                    Bar item = model.Bars[i];
                    writer.SetInt32("Bar_Id", i, item.Id);
                    writer.SetString("Bar_Name", i, item.Name);
                    writer.SetBoolean("Bar_InCompression", i, item.IsInCompression);
                    writer.SetDouble("Bar_Magnitude", i, item.ForceMagnitude);
                    // End nodes are written only when present.
                    if (item.Form_a != null)
                    {
                        writer.SetInt32("Bar_FormA_Id", i, item.Form_a.Id);
                        // End node coordinates use the same three-element X, Y, Z array layout as
                        // nodes and anchors.
                        writer.SetDoubleArray("Bar_FormA_Coord", i, new double[] { item.Form_a.Coord.X, item.Form_a.Coord.Y, item.Form_a.Coord.Z }); 
                    }
                    if (item.Form_b != null)
                    {
                        writer.SetInt32("Bar_FormB_Id", i, item.Form_b.Id);
                        writer.SetDoubleArray("Bar_FormB_Coord", i, new double[] { item.Form_b.Coord.X, item.Form_b.Coord.Y, item.Form_b.Coord.Z });
                    }
                }
            }

            //--Forces
            writer.SetInt32("ForcesCount", model.Forces.Length);
            if (model.Forces.Length > 0)
            {
                for (int i = 0; i < model.Forces.Length; i++)
                {
                    Force item = model.Forces[i];
                    writer.SetInt32("Force_Id", i, item.Id);
                    writer.SetString("Force_Name", i, item.Name);
                    writer.SetBoolean("Force_IsPushing", i, item.IsPushing);
                    // Anchor keys are skipped when there is no anchor.
                    if (item.Anchor != null)
                    {
                        writer.SetInt32("Force_Anchor_Id", i, item.Anchor.Id);
                        writer.SetString("Force_Anchor_Name", i, item.Anchor.Name);
                        writer.SetDoubleArray("Force_Coord", i, new double[] { item.Anchor.Coord.X, item.Anchor.Coord.Y, item.Anchor.Coord.Z });
                    }
                    // Direction and Magnitude are stored as one product vector, not kept apart;
                    // for example, direction (1,0,0) with magnitude 5 is stored as the vector
                    // (5,0,0).
                    writer.SetDoubleArray("Force_Vector", i, GooUtilities.Vector3dToDoubleArray(item.Direction * item.Magnitude));
                }
            }

            //--Boundary conditions
            if (model.Designdomain != null)
            {
                // Each of the six domain arrays is written only when it is not null, with its
                // count written just before its items. Read builds a Domain only when all six
                // counts are present.
                if (model.Designdomain.PointsIn != null)
                {
                    writer.SetInt32("DesignDomain_PointsInCount", model.Designdomain.PointsIn.Length);
                    for (int i = 0; i < model.Designdomain.PointsIn.Length; i++)
                    {
                        writer.SetDoubleArray("DesignDomain_PointsIn", i, GooUtilities.Point3dToDoubleArray(model.Designdomain.PointsIn[i]));
                    }
                }

                if (model.Designdomain.PointsOut != null)
                {
                    writer.SetInt32("DesignDomain_PointsOutCount", model.Designdomain.PointsOut.Length);
                    for (int i = 0; i < model.Designdomain.PointsOut.Length; i++)
                    {
                        writer.SetDoubleArray("DesignDomain_PointsOut", i, GooUtilities.Point3dToDoubleArray(model.Designdomain.PointsOut[i]));
                    }
                }

                if (model.Designdomain.SegmentsIn != null)
                {
                    writer.SetInt32("DesignDomain_SegmentsInCount", model.Designdomain.SegmentsIn.Length);
                    for (int i = 0; i < model.Designdomain.SegmentsIn.Length; i++)
                    {
                        // Curve geometry is stored as bytes through
                        // GH_Convert.CommonObjectToByteArray, while points are stored as
                        // coordinate arrays; Read turns the bytes back with
                        // ByteArrayToCommonObject.
                        writer.SetByteArray("DesignDomain_SegmentsIn", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(model.Designdomain.SegmentsIn[i]));
                    }
                }

                if (model.Designdomain.SegmentsOut != null)
                {
                    writer.SetInt32("DesignDomain_SegmentsOutCount", model.Designdomain.SegmentsOut.Length);
                    for (int i = 0; i < model.Designdomain.SegmentsOut.Length; i++)
                    {
                        writer.SetByteArray("DesignDomain_SegmentsOut", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(model.Designdomain.SegmentsOut[i]));
                    }
                }

                if (model.Designdomain.FlatRegionsIn != null)
                {
                    writer.SetInt32("DesignDomain_RegionsInCount", model.Designdomain.FlatRegionsIn.Length);
                    for (int i = 0; i < model.Designdomain.FlatRegionsIn.Length; i++)
                    {
                        writer.SetByteArray("DesignDomain_RegionsIn", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(model.Designdomain.FlatRegionsIn[i]));
                    }
                }

                if (model.Designdomain.FlatRegionsOut != null)
                {
                    writer.SetInt32("DesignDomain_RegionsOutCount", model.Designdomain.FlatRegionsOut.Length);
                    for (int i = 0; i < model.Designdomain.FlatRegionsOut.Length; i++)
                    {
                        writer.SetByteArray("DesignDomain_RegionsOut", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(model.Designdomain.FlatRegionsOut[i]));
                    }
                }
            }

            //--Temp
            if (model.Temp.Count > 0)
            {
                // Temp is written by position, but Read does not read these keys; it fills a new
                // temp list from the ids of the initial forces it adds.
                writer.SetInt32("TempForcesCount", model.Temp.Count);
                for (int i = 0; i < model.Temp.Count; i++)
                {
                    writer.SetInt32("TempForce_Index", i, model.Temp[i]);
                }
            }

            //--InitialForces: the interim forces of the initial model, from which Read builds it again
            List<Force> initialForces = model.InitialModel?.ForceIdToObjects() ?? new List<Force>();
            // InitialForcesCount is written only when the initial model has at least one force.
            // Read uses the presence of this key to tell a stored model from an empty one, so a
            // model whose initial model has no forces is read back as a new empty Model.
            if (initialForces.Count > 0)
            {
                writer.SetInt32("InitialForcesCount", initialForces.Count);
                for (int i = 0; i < initialForces.Count; i++)
                {
                    var item = initialForces[i];
                    writer.SetInt32("InitialForce_Id", i, item.Id);
                    writer.SetString("InitialForce_Name", i, item.Name);
                    writer.SetBoolean("InitialForce_IsPushing", i, item.IsPushing);
                    // A force without an anchor writes no InitialForce_Anchor_Id. Read skips any
                    // initial force missing that key, so such a force does not come back.
                    if (item.Anchor != null)
                    {
                        writer.SetInt32("InitialForce_Anchor_Id", i, item.Anchor.Id);
                        writer.SetString("InitialForce_Anchor_Name", i, item.Anchor.Name);
                        writer.SetDoubleArray("InitialForce_Coord", i, new double[] { item.Anchor.Coord.X, item.Anchor.Coord.Y, item.Anchor.Coord.Z });
                    }
                    // Read gives this product vector to AddForce unchanged, with the anchor
                    // coordinate as the point.
                    writer.SetDoubleArray("InitialForce_Vector", i, GooUtilities.Vector3dToDoubleArray(item.Direction * item.Magnitude));
                }
            }

            //--Policies 
            if (model.PoliciesHistory.Count > 0)
            {
                // Each entry's value is a tuple. Item1 is the force selection, Item2 the node
                // placement, Item3 the force indeterminacies, Item4 the force set actually used,
                // Item5 the point used, and Item6 and Item7 the entropy rates. Read passes its
                // rebuilt parts to UpdatePoliciesHistory in this same order.
                writer.SetInt32("PoliciesHistoryCount", model.PoliciesHistory.Count);
                for (int i = 0; i < model.PoliciesHistory.Count; i++)
                {
                    // Dictionary entries are written by position via ElementAt; the key itself is
                    // stored alongside, and Read finds each step's forces under it.
                    var _item = model.PoliciesHistory.ElementAt(i);
                    writer.SetInt32("PoliciesHistoryInt", i, _item.Key);
                    var item = _item.Value;

                    // Entries with no policy still get their key written but nothing else.
                    if (item.Item1 != null)
                    {
                        // POLICY

                        //NODEPLACEMENT 
                        writer.SetInt32("EntropyRate", i, ((int)item.Item6) - 1);
                        // The entropy rate above is stored as its enum integer minus one, so an
                        // enum value of 3 is stored as 2. The rules are stored as their plain
                        // integers. On Read, each stored integer goes through a
                        // TransformationHelper.Remap method rather than a direct cast.
                        writer.SetInt32("NodePlacementRule", i, (int)item.Item2.nodePlacementRule);
                        // Each optional value is written in its own try with an empty catch, so an
                        // exception while reading one of them leaves only that key unwritten. Read
                        // then keeps its default for it: NaN for doubles, -1 for seeds and the
                        // origin for points.
                        try
                        {
                            writer.SetDouble("tParameter", i, item.Item2.tParam);
                        }
                        catch { }
                        try
                        {
                            writer.SetDoubleArray("NodePlacementReferencedPoint", i, GooUtilities.Point3dToDoubleArray(item.Item2.selectedPoint));
                        }
                        catch { }
                        try
                        {
                            writer.SetDouble("ClearanceDistance", i, item.Item2.clearanceDistance);
                        }
                        catch { }
                        try
                        {
                            writer.SetInt32("NodePlacementSeedNumber", i, item.Item2.seedNumber);
                        }
                        catch { }
                        //--FORCESELECTION
                        writer.SetInt32("ForceSelectionRule", i, (int)item.Item1.forceSelectionRule);
                        // ForcesetType and TopoConfiguration are written for every policy. Read
                        // builds a ForceSetSelection only when the rule, this type and this
                        // configuration all come back as something other than Undefined.
                        writer.SetInt32("ForcesetType", i, (int)item.Item1.forceSetType);
                        writer.SetInt32("TopoConfiguration", i, (int)item.Item1.topologicalConfiguration);
                        try
                        {
                            // referencedPoint.Value is read inside the try. Read uses this point
                            // only for the ProximityToUserSelectedPoint rule.
                            writer.SetDoubleArray("ForceSelectionReferencedPoint", i, GooUtilities.Point3dToDoubleArray(item.Item1.referencedPoint.Value));
                        }
                        catch { }
                        try
                        {
                            writer.SetBoolean("FlipForces", i, (bool)item.Item1.flipForces);
                        }
                        catch { }
                        try
                        {
                            writer.SetInt32("ForceSelectionSeedNumber", i, (int)item.Item1.seedNumber);
                        }
                        catch { }

                        // The user-chosen set is written only for the UserSelectedSet rule, and
                        // Read reads the ForceSet_ keys only under that same rule.
                        if (item.Item1.forceSelectionRule == ForceSelectionRule.UserSelectedSet)
                        {
                            writer.SetInt32("ForceSet_Type", i, (int)item.Item1.forceSet.Type);
                            writer.SetInt32("ForceSet_Configuration", i, (int)item.Item1.forceSet.Configuration);
                            // The three forces share one key pattern, prefixed F1, F2 and F3, and
                            // a null force writes none of its keys. Of these keys Read uses only
                            // the ids, looking each force up in the model being rebuilt.
                            if (item.Item1.forceSet.Force1 != null)
                            {
                                writer.SetInt32("ForceSet_F1_Id", i, item.Item1.forceSet.Force1.Id);
                                writer.SetString("ForceSet_F1_Name", i, item.Item1.forceSet.Force1.Name);
                                writer.SetBoolean("ForceSet_F1_IsPushing", i, item.Item1.forceSet.Force1.IsPushing);
                                if (item.Item1.forceSet.Force1.Anchor != null)
                                {
                                    writer.SetInt32("ForceSet_F1_Anchor_Id", i, item.Item1.forceSet.Force1.Anchor.Id);
                                    writer.SetString("ForceSet_F1_Anchor_Name", i, item.Item1.forceSet.Force1.Anchor.Name);
                                    writer.SetDoubleArray("ForceSet_F1_Coord", i, new double[] { item.Item1.forceSet.Force1.Anchor.Coord.X, item.Item1.forceSet.Force1.Anchor.Coord.Y, item.Item1.forceSet.Force1.Anchor.Coord.Z });
                                }
                                writer.SetDoubleArray("ForceSet_F1_Vector", i, GooUtilities.Vector3dToDoubleArray(item.Item1.forceSet.Force1.Direction * item.Item1.forceSet.Force1.Magnitude));
                            }
                            if (item.Item1.forceSet.Force2 != null)
                            {
                                writer.SetInt32("ForceSet_F2_Id", i, item.Item1.forceSet.Force2.Id);
                                writer.SetString("ForceSet_F2_Name", i, item.Item1.forceSet.Force2.Name);
                                writer.SetBoolean("ForceSet_F2_IsPushing", i, item.Item1.forceSet.Force2.IsPushing);
                                if (item.Item1.forceSet.Force2.Anchor != null)
                                {
                                    writer.SetInt32("ForceSet_F2_Anchor_Id", i, item.Item1.forceSet.Force2.Anchor.Id);
                                    writer.SetString("ForceSet_F2_Anchor_Name", i, item.Item1.forceSet.Force2.Anchor.Name);
                                    writer.SetDoubleArray("ForceSet_F2_Coord", i, new double[] { item.Item1.forceSet.Force2.Anchor.Coord.X, item.Item1.forceSet.Force2.Anchor.Coord.Y, item.Item1.forceSet.Force2.Anchor.Coord.Z });
                                }
                                writer.SetDoubleArray("ForceSet_F2_Vector", i, GooUtilities.Vector3dToDoubleArray(item.Item1.forceSet.Force2.Direction * item.Item1.forceSet.Force2.Magnitude));
                            }
                            if (item.Item1.forceSet.Force3 != null)
                            {
                                writer.SetInt32("ForceSet_F3_Id", i, item.Item1.forceSet.Force3.Id);
                                writer.SetString("ForceSet_F3_Name", i, item.Item1.forceSet.Force3.Name);
                                writer.SetBoolean("ForceSet_F3_IsPushing", i, item.Item1.forceSet.Force3.IsPushing);
                                if (item.Item1.forceSet.Force3.Anchor != null)
                                {
                                    writer.SetInt32("ForceSet_F3_Anchor_Id", i, item.Item1.forceSet.Force3.Anchor.Id);
                                    writer.SetString("ForceSet_F3_Anchor_Name", i, item.Item1.forceSet.Force3.Anchor.Name);
                                    writer.SetDoubleArray("ForceSet_F3_Coord", i, new double[] { item.Item1.forceSet.Force3.Anchor.Coord.X, item.Item1.forceSet.Force3.Anchor.Coord.Y, item.Item1.forceSet.Force3.Anchor.Coord.Z });
                                }
                                writer.SetDoubleArray("ForceSet_F3_Vector", i, GooUtilities.Vector3dToDoubleArray(item.Item1.forceSet.Force3.Direction * item.Item1.forceSet.Force3.Magnitude));
                            }
                        }
                        //--FORCEINDETERMINACIES
                        writer.SetInt32("ForceIndeterminaciesRule", i, (int)item.Item3.forceIndeterminaciesRule);
                        // The magnitudes array is written unguarded, and Read later indexes its
                        // three entries.
                        writer.SetDoubleArray("ForceIndeterminacies_Magnitudes", i, item.Item3.force_magnitudes);
                        // Read assigns the bound and the seed to the rebuilt ForceIndeterminacies
                        // only when both the rule and the magnitudes were read back.
                        try
                        {
                            writer.SetDouble("ForceIndeterminacies_Bounds", i, item.Item3.bound);
                        }
                        catch { }
                        try
                        {
                            writer.SetInt32("ForceIndeterminacies_SeedNumber", i, item.Item3.seedNumber);
                        }
                        catch { }
                        //ADDITIONAL VARIABLES

                        writer.SetInt32("Actual_ForceSet_Type", i, (int)item.Item4.Type);
                        // The set actually used is written for every policy with a non-null Item1,
                        // whatever the selection rule. Read rebuilds it as forceSetIn and passes
                        // it both to the history and to UpdateModel.
                        writer.SetInt32("Actual_ForceSet_Configuration", i, (int)item.Item4.Configuration);
                        if (item.Item4.Force1 != null)
                        {
                            writer.SetInt32("Actual_ForceSet_F1_Id", i, item.Item4.Force1.Id);
                            writer.SetString("Actual_ForceSet_F1_Name", i, item.Item4.Force1.Name);
                            writer.SetBoolean("Actual_ForceSet_F1_IsPushing", i, item.Item4.Force1.IsPushing);
                            if (item.Item4.Force1.Anchor != null)
                            {
                                writer.SetInt32("Actual_ForceSet_F1_Anchor_Id", i, item.Item4.Force1.Anchor.Id);
                                writer.SetString("Actual_ForceSet_F1_Anchor_Name", i, item.Item4.Force1.Anchor.Name);
                                writer.SetDoubleArray("Actual_ForceSet_F1_Coord", i, new double[] { item.Item4.Force1.Anchor.Coord.X, item.Item4.Force1.Anchor.Coord.Y, item.Item4.Force1.Anchor.Coord.Z });
                            }
                            writer.SetDoubleArray("Actual_ForceSet_F1_Vector", i, GooUtilities.Vector3dToDoubleArray(item.Item4.Force1.Direction * item.Item4.Force1.Magnitude));
                        }
                        if (item.Item4.Force2 != null)
                        {
                            writer.SetInt32("Actual_ForceSet_F2_Id", i, item.Item4.Force2.Id);
                            writer.SetString("Actual_ForceSet_F2_Name", i, item.Item4.Force2.Name);
                            writer.SetBoolean("Actual_ForceSet_F2_IsPushing", i, item.Item4.Force2.IsPushing);
                            if (item.Item4.Force2.Anchor != null)
                            {
                                writer.SetInt32("Actual_ForceSet_F2_Anchor_Id", i, item.Item4.Force2.Anchor.Id);
                                writer.SetString("Actual_ForceSet_F2_Anchor_Name", i, item.Item4.Force2.Anchor.Name);
                                writer.SetDoubleArray("Actual_ForceSet_F2_Coord", i, new double[] { item.Item4.Force2.Anchor.Coord.X, item.Item4.Force2.Anchor.Coord.Y, item.Item4.Force2.Anchor.Coord.Z });
                            }
                            writer.SetDoubleArray("Actual_ForceSet_F2_Vector", i, GooUtilities.Vector3dToDoubleArray(item.Item4.Force2.Direction * item.Item4.Force2.Magnitude));
                        }
                        if (item.Item4.Force3 != null)
                        {
                            writer.SetInt32("Actual_ForceSet_F3_Id", i, item.Item4.Force3.Id);
                            writer.SetString("Actual_ForceSet_F3_Name", i, item.Item4.Force3.Name);
                            writer.SetBoolean("Actual_ForceSet_F3_IsPushing", i, item.Item4.Force3.IsPushing);
                            if (item.Item4.Force3.Anchor != null)
                            {
                                writer.SetInt32("Actual_ForceSet_F3_Anchor_Id", i, item.Item4.Force3.Anchor.Id);
                                writer.SetString("Actual_ForceSet_F3_Anchor_Name", i, item.Item4.Force3.Anchor.Name);
                                writer.SetDoubleArray("Actual_ForceSet_F3_Coord", i, new double[] { item.Item4.Force3.Anchor.Coord.X, item.Item4.Force3.Anchor.Coord.Y, item.Item4.Force3.Anchor.Coord.Z });
                            }
                            writer.SetDoubleArray("Actual_ForceSet_F3_Vector", i, GooUtilities.Vector3dToDoubleArray(item.Item4.Force3.Direction * item.Item4.Force3.Magnitude));
                        }

                        // Item5, the point used by the step, is written without a try, so it is
                        // present for every written policy.
                        writer.SetDoubleArray("Actual_Point", i, GooUtilities.Point3dToDoubleArray(item.Item5));


                        // Stored like EntropyRate above, as the enum integer minus one.
                        writer.SetInt32("Actual_EntropyRate", i, ((int)item.Item7) - 1);
                    }
                }
            }

            //--Forces history
            if (model.ForcesHistory.Count > 0)
            {
                // Each entry's vector count goes under the parent key, and its vectors go into a
                // child chunk named ForceCoord3dTransformations with index i. Vectors of different
                // steps therefore do not collide on the inner key index j.
                writer.SetInt32("ForcesHistoryCount", model.ForcesHistory.Count);
                for (int i = 0; i < model.ForcesHistory.Count; i++)
                {
                    KeyValuePair<int, Coord3D[]> _item = model.ForcesHistory.ElementAt(i);
                    // The step key is stored under index i. Read matches each policy step to its
                    // vectors by this key, not by position.
                    writer.SetInt32("ForceHistoryInt", i, _item.Key);
                    var item = _item.Value;
                    var itemcount = item.Length;
                    writer.SetInt32("ForceCoord3dTransformationsCount", i, itemcount);
                    var chunk = writer.CreateChunk("ForceCoord3dTransformations", i);
                    for (int j = 0; j < itemcount; j++)
                    {
                        chunk.SetDoubleArray("ForceCoord3d", j, GooUtilities.VectorToDoubleArray(item[j]));
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds the model by replay, in this order: the design domain, the initial forces into a
    /// new ModelWithDomain, the forces history into a dictionary, and finally each policy step
    /// applied in stored order. The node, bar and force keys written by Write are not read. An
    /// exception escaping the method leaves Value null.
    /// </summary>
    public override bool Read(GH_IReader reader)
    {
        // Cleared first, so a Read that throws partway through does not leave the previous model
        // in place.
        Value = null;

        // Initialize local variables
        Domain? designDomain;
        // Each domain array stays null unless its count key exists, which is how a missing part is
        // told apart from one stored with zero items.
        Point3d[]? pointsIn = null;
        Point3d[]? pointsOut = null;
        LineCurve[]? segmentsIn = null;
        LineCurve[]? segmentsOut = null;
        Curve[]? regionsIn = null;
        Curve[]? regionsOut = null;
        Dictionary<int, Coord3D[]> forcesHistory;

        // An empty model was written without keys and comes back empty.
        if (!reader.ItemExists("InitialForcesCount"))
        {
            Value = new Model();
            return true;
        }

        // Read Design Domain
        designDomain = null;
        pointsIn = null;
        if (reader.ItemExists("DesignDomain_PointsInCount"))
        {
            int pointsInCount = reader.GetInt32("DesignDomain_PointsInCount");
            pointsIn = new Point3d[pointsInCount];
            for (int i = 0; i < pointsInCount; i++)
            {
                double[] coord = reader.GetDoubleArray("DesignDomain_PointsIn", i);
                pointsIn[i] = GooUtilities.DoubleArrayToPoint3d(coord);
            }
        }
        pointsOut = null;
        if (reader.ItemExists("DesignDomain_PointsOutCount"))
        {
            int pointsOutCount = reader.GetInt32("DesignDomain_PointsOutCount");
            pointsOut = new Point3d[pointsOutCount];
            for (int i = 0; i < pointsOutCount; i++)
            {
                double[] coord = reader.GetDoubleArray("DesignDomain_PointsOut", i);
                pointsOut[i] = GooUtilities.DoubleArrayToPoint3d(coord);
            }
        }
        segmentsIn = null;
        if (reader.ItemExists("DesignDomain_SegmentsInCount"))
        {
            int segmentsInCount = reader.GetInt32("DesignDomain_SegmentsInCount");
            segmentsIn = new LineCurve[segmentsInCount];
            for (int i = 0; i < segmentsInCount; i++)
            {
                // Segments are rebuilt as LineCurve, while the regions below are read as general
                // Curve.
                segmentsIn[i] = GH_Convert.ByteArrayToCommonObject<LineCurve>(reader.GetByteArray("DesignDomain_SegmentsIn", i));
            }
        }
        segmentsOut = null;
        if (reader.ItemExists("DesignDomain_SegmentsOutCount"))
        {
            int segmentsOutCount = reader.GetInt32("DesignDomain_SegmentsOutCount");
            segmentsOut = new LineCurve[segmentsOutCount];
            for (int i = 0; i < segmentsOutCount; i++)
            {
                segmentsOut[i] = GH_Convert.ByteArrayToCommonObject<LineCurve>(reader.GetByteArray("DesignDomain_SegmentsOut", i));
            }
        }
        regionsIn = null;
        if (reader.ItemExists("DesignDomain_RegionsInCount"))
        {
            int regionsInCount = reader.GetInt32("DesignDomain_RegionsInCount");
            regionsIn = new Curve[regionsInCount];
            for (int i = 0; i < regionsInCount; i++)
            {
                regionsIn[i] = GH_Convert.ByteArrayToCommonObject<Curve>(reader.GetByteArray("DesignDomain_RegionsIn", i));
            }
        }
        regionsOut = null;
        if (reader.ItemExists("DesignDomain_RegionsOutCount"))
        {
            int regionsOutCount = reader.GetInt32("DesignDomain_RegionsOutCount");
            regionsOut = new Curve[regionsOutCount];
            for (int i = 0; i < regionsOutCount; i++)
            {
                regionsOut[i] = GH_Convert.ByteArrayToCommonObject<Curve>(reader.GetByteArray("DesignDomain_RegionsOut", i));
            }
        }
        // The Domain is built only when all six arrays were read. If any one is missing, the rest
        // are discarded and the model gets a new Domain() instead. Arrays stored with zero items
        // still count as present.
        if (pointsIn != null && pointsOut != null && segmentsIn != null && segmentsOut != null &&
        regionsIn != null && regionsOut != null)
            designDomain = new Domain(pointsIn, pointsOut, segmentsIn, segmentsOut, regionsIn, regionsOut, false);

        // The model is built again by the members that built it: the initial model from its
        // interim forces, as Construct Model builds it, then every step of the history replayed on a
        // copy of it, as Model Undo does, so that nodes, bars, forces and ids come back as they were.
        List<int> temp = new List<int>();
        // The temp list is handed to the constructor here and filled afterwards with the id of
        // each force added below.
        ModelWithDomain initial = new ModelWithDomain(new Model(), designDomain ?? new Domain(), temp);

        // Read Initial Forces
        int initialForceCount = reader.GetInt32("InitialForcesCount");
        // Each field has a fallback, so a missing key never throws here: -1 for ids, false for
        // IsPushing, the origin for the anchor point and a default Coord3D for the vector. The id
        // and anchor fallbacks then decide whether the force is added.
        for (int i = 0; i < initialForceCount; i++)
        {
            int forceId = -1;
            if (reader.ItemExists("InitialForce_Id", i))
            {
                forceId = reader.GetInt32("InitialForce_Id", i);
            }
            bool forceIsPushing = false;
            if (reader.ItemExists("InitialForce_IsPushing", i))
            {
                forceIsPushing = reader.GetBoolean("InitialForce_IsPushing", i);
            }
            int anchorId = -1;
            if (reader.ItemExists("InitialForce_Anchor_Id", i))
            {
                anchorId = reader.GetInt32("InitialForce_Anchor_Id", i);
            }
            Point3d coord = new Point3d();
            if (reader.ItemExists("InitialForce_Coord", i))
            {
                coord = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("InitialForce_Coord", i));
            }
            // The vector read back is the product of Direction and Magnitude stored by Write, and
            // it is given to AddForce as it is.
            Coord3D forceVec = new Coord3D();
            if (reader.ItemExists("InitialForce_Vector", i))
            {
                forceVec = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("InitialForce_Vector", i));
            }
            // Initial forces without a stored id or anchor are skipped. Each is added as
            // Construct Model adds it, so the initial model gets the same nodes and ids.
            if (forceId >= 0 && anchorId >= 0)
            {
                // The anchor Point3d is turned into a Coord3D from its X, Y and Z, and the Id of
                // the first element of AddForce's result is kept in temp.
                temp.Add(initial.AddForce(forceVec, new Coord3D(coord.X, coord.Y, coord.Z), forceIsPushing)[0].Id);
            }
        }
        // InitialModel is set on initial before the working model is copied from initial, and
        // every replayed step below acts on model, not on initial.
        initial.InitialModel = new ModelWithDomain(initial);
        ModelWithDomain model = new ModelWithDomain(initial);

        // Read Forces History
        forcesHistory = new Dictionary<int, Coord3D[]>();
        if (reader.ItemExists("ForcesHistoryCount"))
        {
            int forceHistCount = reader.GetInt32("ForcesHistoryCount");
            // A missing or zero count leaves forcesHistory empty. Any stored policy step then
            // finds no vectors under its key when it is replayed below.
            if (forceHistCount > 0)
            {
                for (int i = 0; i < forceHistCount; i++)
                {
                    // The count is read from the parent at index i and the vectors from the child
                    // chunk with the same index, matching the layout Write uses.
                    int commitCount = reader.GetInt32("ForceCoord3dTransformationsCount", i);
                    GH_IReader chunk = reader.FindChunk("ForceCoord3dTransformations", i);
                    Coord3D[] history = new Coord3D[commitCount];
                    for (int j = 0; j < commitCount; j++)
                    {
                        history[j] = GooUtilities.DoubleArrayToVector(chunk.GetDoubleArray("ForceCoord3d", j));
                    }
                    // Keyed by the stored step key, not by i, so each policy step is matched to
                    // its vectors by that key.
                    forcesHistory[reader.GetInt32("ForceHistoryInt", i)] = history;
                }
            }
        }

        // Read Policies History
        if (reader.ItemExists("PoliciesHistoryCount"))
        {
            int policiesCount = reader.GetInt32("PoliciesHistoryCount");
            if (policiesCount > 0)
            {
                // Each step is decoded into its seven parts, with an Undefined or default fallback
                // for every missing key, and is replayed at once, before the next step is read.
                for (int i = 0; i < policiesCount; i++)
                {
                    EntropyRate entR = EntropyRate.Undefined;
                    if (reader.ItemExists("EntropyRate", i))
                    {
                        // The stored value is the enum integer minus one; turning it back into an
                        // EntropyRate is left to RemapEntropyRate.
                        entR = TransformationHelper.RemapEntropyRate(reader.GetInt32("EntropyRate", i));
                    }


                    //NODEPLACEMENT
                    NodePlacement? nodeP = null;
                    NodePlacementRule nodePlacementRule = NodePlacementRule.Undefined;
                    if (reader.ItemExists("NodePlacementRule", i))
                    {
                        nodePlacementRule = TransformationHelper.RemapNodePlacementRule(reader.GetInt32("NodePlacementRule", i));
                    }
                    double clearanceDistance = double.NaN;
                    if (reader.ItemExists("ClearanceDistance", i))
                    {
                        clearanceDistance = reader.GetDouble("ClearanceDistance", i);
                    }
                    // Node placement is built only for a known rule, with one constructor per
                    // rule; an Undefined rule leaves nodeP null.
                    if (nodePlacementRule != NodePlacementRule.Undefined)
                    {
                        if (nodePlacementRule == NodePlacementRule.UserSelectedPt)
                        {
                            Point3d np_referencepoint = new Point3d();
                            if (reader.ItemExists("NodePlacementReferencedPoint", i))
                            {
                                np_referencepoint = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("NodePlacementReferencedPoint", i));
                            }
                            // This rule uses only the referenced point; a missing point falls back
                            // to the origin.
                            nodeP = new NodePlacement(np_referencepoint);
                        }
                        else if (nodePlacementRule == NodePlacementRule.Random)
                        {
                            int np_seednumber = -1;
                            if (reader.ItemExists("NodePlacementSeedNumber", i))
                            {
                                np_seednumber = reader.GetInt32("NodePlacementSeedNumber", i);
                            }
                            // A new System.Random is seeded with the stored number, and the number
                            // itself is passed along as well. Without a stored seed both are -1.
                            nodeP = new NodePlacement((double)clearanceDistance, new System.Random(np_seednumber), np_seednumber);
                        }
                        else if (nodePlacementRule == NodePlacementRule.UserSelectedParam)
                        {
                            double np_tparam = double.NaN;
                            if (reader.ItemExists("tParameter", i))
                            {
                                np_tparam = reader.GetDouble("tParameter", i);
                            }
                            // Uses both the clearance distance and the t parameter, either of
                            // which is NaN when its key was missing.
                            nodeP = new NodePlacement(nodePlacementRule, (double)clearanceDistance, np_tparam);
                        }
                        else
                        {
                            // Any other rule takes the clearance distance, with 0 as the third
                            // argument, only when a distance was stored; otherwise the rule-only
                            // constructor is used.
                            if (double.IsNaN(clearanceDistance))
                            {
                                nodeP = new NodePlacement(nodePlacementRule);
                            }
                            else
                            {
                                nodeP = new NodePlacement(nodePlacementRule, (double)clearanceDistance, 0);
                            }
                        }
                    }

                    //FORCESELECTION
                    ForceSetSelection? forceS = null;
                    ForceSelectionRule forceSelectionRule = ForceSelectionRule.Undefined;
                    if (reader.ItemExists("ForceSelectionRule", i))
                    {
                        forceSelectionRule = TransformationHelper.RemapForceSelectionRule(reader.GetInt32("ForceSelectionRule", i));
                    }
                    ForceSetType forceSetType = ForceSetType.Undefined;
                    if (reader.ItemExists("ForcesetType", i))
                    {
                        forceSetType = TransformationHelper.RemapForceSetType(reader.GetInt32("ForcesetType", i));
                    }
                    TopologicalConfiguration topoConfiguration = TopologicalConfiguration.Undefined;
                    if (reader.ItemExists("TopoConfiguration", i))
                    {
                        topoConfiguration = TransformationHelper.RemapTopologicalConfiguration(reader.GetInt32("TopoConfiguration", i));
                    }
                    // Flip defaults to false and the seed to -1 when their keys are missing.
                    bool flipForces = false;
                    if (reader.ItemExists("FlipForces", i))
                    {
                        flipForces = reader.GetBoolean("FlipForces", i);
                    }
                    int fs_seednumber = -1;
                    if (reader.ItemExists("ForceSelectionSeedNumber", i))
                    {
                        fs_seednumber = reader.GetInt32("ForceSelectionSeedNumber", i);
                    }

                    //Possible forceSet
                    ForceSet forceSet = new ();
                    // The set is rebuilt from its own ForceSet_Type and ForceSet_Configuration
                    // keys, which can differ from the ForcesetType and TopoConfiguration read
                    // above.
                    if (forceSelectionRule == ForceSelectionRule.UserSelectedSet)
                    {
                        ForceSetType forceSetTypeInSet = ForceSetType.Undefined;
                        if (reader.ItemExists("ForceSet_Type", i))
                        {
                            forceSetTypeInSet = TransformationHelper.RemapForceSetType(reader.GetInt32("ForceSet_Type", i));
                        }
                        TopologicalConfiguration Configuration = TopologicalConfiguration.Undefined;
                        if (reader.ItemExists("ForceSet_Configuration", i))
                        {
                            Configuration = TransformationHelper.RemapTopologicalConfiguration(reader.GetInt32("ForceSet_Configuration", i));
                        }
                        //Forces
                        int F1id = -1;
                        if (reader.ItemExists("ForceSet_F1_Id", i))
                        {
                            F1id = reader.GetInt32("ForceSet_F1_Id", i);
                        }
                        int F2id = -1;
                        if (reader.ItemExists("ForceSet_F2_Id", i))
                        {
                            F2id = reader.GetInt32("ForceSet_F2_Id", i);
                        }
                        int F3id = -1;
                        if (reader.ItemExists("ForceSet_F3_Id", i))
                        {
                            F3id = reader.GetInt32("ForceSet_F3_Id", i);
                        }
                        Force? Force1 = null;
                        Force? Force2 = null;
                        Force? Force3 = null;
                        // Each force of the set is taken from the model by id in its own try, so that
                        // a force which was never written (id left at -1) is simply left null instead
                        // of stopping the policy from loading.
                        try
                        {
                            Force1 = model.GetForce(F1id);
                        }
                        catch
                        {

                        }
                        try
                        {
                            Force2 = model.GetForce(F2id);
                        }
                        catch
                        {

                        }
                        try
                        {
                            Force3 = model.GetForce(F3id);
                        }
                        catch
                        {

                        }
                        // The set type picks the constructor and how many of the looked-up forces
                        // are used: one for Monomial, two for Binomial and three for Trinomial.
                        // Any other type keeps the default ForceSet created above. Each set is
                        // tied to model.Designdomain.
                        if (forceSetTypeInSet == ForceSetType.Monomial)
                        {
                            forceSet = new ForceSet(Force1, model.Designdomain);
                        }
                        else if (forceSetTypeInSet == ForceSetType.Binomial)
                        {
                            forceSet = new ForceSet(Force1, Force2, model.Designdomain, Configuration);
                        }
                        else if (forceSetTypeInSet == ForceSetType.Trinomial)
                        {
                            forceSet = new ForceSet(Force1, Force2, Force3, model.Designdomain, Configuration);
                        }
                    }

                    // The rule, type and configuration must all be known, even for
                    // UserSelectedSet, whose set is built above either way. When any of them is
                    // Undefined, forceS stays null and that set is not used.
                    if (forceSelectionRule != ForceSelectionRule.Undefined && forceSetType != ForceSetType.Undefined && topoConfiguration != TopologicalConfiguration.Undefined)
                    {
                        if (forceSelectionRule == ForceSelectionRule.UserSelectedSet)
                        {
                            forceS = new ForceSetSelection(forceSet);
                        }
                        else if (forceSelectionRule == ForceSelectionRule.ProximityToUserSelectedPoint)
                        {
                            Point3d fs_referencepoint = new Point3d();
                            if (reader.ItemExists("ForceSelectionReferencedPoint", i))
                            {
                                fs_referencepoint = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("ForceSelectionReferencedPoint", i));
                            }
                            // The referenced point is read only for this rule; if it is missing,
                            // the origin is used.
                            forceS = new ForceSetSelection(forceSetType, topoConfiguration, fs_referencepoint, flip: flipForces);
                        }
                        else if (forceSelectionRule == ForceSelectionRule.Random)
                        {
                            // The selection gets a generator seeded with the stored number, as
                            // random node placement does.
                            forceS = new ForceSetSelection(forceSelectionRule, forceSetType, topoConfiguration, new System.Random(fs_seednumber), fs_seednumber, flip: flipForces);
                        }
                        else
                        {
                            // The remaining rules need only the rule, type, configuration and flip
                            // flag.
                            forceS = new ForceSetSelection(forceSelectionRule, forceSetType, topoConfiguration, flip: flipForces);
                        }
                    }

                    //FORCEINDETERMINACIES
                    ForceIndeterminacies? forceI = null;
                    ForceIndeterminaciesRule forceIndeterminaciesRule = ForceIndeterminaciesRule.Undefined;
                    if (reader.ItemExists("ForceIndeterminaciesRule", i))
                    {
                        forceIndeterminaciesRule = TransformationHelper.RemapForceIndeterminaciesRule(reader.GetInt32("ForceIndeterminaciesRule", i));
                    }
                    double[]? force_magnitudes = null;
                    if (reader.ItemExists("ForceIndeterminacies_Magnitudes", i))
                    {
                        force_magnitudes = reader.GetDoubleArray("ForceIndeterminacies_Magnitudes", i);
                    }
                    double bound = double.NaN;
                    if (reader.ItemExists("ForceIndeterminacies_Bounds", i))
                    {
                        bound = (double)reader.GetDouble("ForceIndeterminacies_Bounds", i);
                    }
                    int seednumber = -1;
                    if (reader.ItemExists("ForceIndeterminacies_SeedNumber", i))
                    {
                        seednumber = reader.GetInt32("ForceIndeterminacies_SeedNumber", i);
                    }
                    if (forceIndeterminaciesRule != ForceIndeterminaciesRule.Undefined && force_magnitudes != null)
                    {
                        // The three stored magnitudes are used; a shorter array throws here and
                        // aborts the whole Read.
                        forceI = new ForceIndeterminacies(force_magnitudes[0], force_magnitudes[1], force_magnitudes[2]);
                        // The rule is set after construction because the constructor takes only
                        // the three magnitudes.
                        forceI.forceIndeterminaciesRule = forceIndeterminaciesRule;
                        // bound and seedNumber are assigned in tries of their own, and are NaN and
                        // -1 when their keys were missing.
                        try
                        {
                            forceI.bound = bound;
                        }
                        catch
                        {

                        }
                        try
                        {
                            forceI.seedNumber = seednumber;
                        }
                        catch
                        {

                        }
                    }

                    //VARIABLES OF THE TRANSFORMATION
                    ForceSet forceSetIn = new ();
                    // The set actually used is rebuilt from the Actual_ keys for every step,
                    // whatever the selection rule. UpdateModel acts on it, so it is not only
                    // recorded.
                    ForceSetType forceSetTypeIn = ForceSetType.Undefined;
                    if (reader.ItemExists("Actual_ForceSet_Type", i))
                    {
                        forceSetTypeIn = TransformationHelper.RemapForceSetType(reader.GetInt32("Actual_ForceSet_Type", i));
                    }
                    TopologicalConfiguration ConfigurationIn = TopologicalConfiguration.Undefined;
                    if (reader.ItemExists("Actual_ForceSet_Configuration", i))
                    {
                        ConfigurationIn = TransformationHelper.RemapTopologicalConfiguration(reader.GetInt32("Actual_ForceSet_Configuration", i));
                    }
                    //Forces
                    int F1idIn = -1;
                    if (reader.ItemExists("Actual_ForceSet_F1_Id", i))
                    {
                        F1idIn = reader.GetInt32("Actual_ForceSet_F1_Id", i);
                    }
                    int F2idIn = -1;
                    if (reader.ItemExists("Actual_ForceSet_F2_Id", i))
                    {
                        F2idIn = reader.GetInt32("Actual_ForceSet_F2_Id", i);
                    }
                    int F3idIn = -1;
                    if (reader.ItemExists("Actual_ForceSet_F3_Id", i))
                    {
                        F3idIn = reader.GetInt32("Actual_ForceSet_F3_Id", i);
                    }
                    Force? Force1In = null;
                    Force? Force2In = null;
                    Force? Force3In = null;
                    // Lookups run against model as it stands after the steps replayed so far, so a
                    // step can only name forces present once the earlier steps have been applied.
                    try
                    {
                        Force1In = model.GetForce(F1idIn);
                    }
                    catch
                    {

                    }
                    try
                    {
                        Force2In = model.GetForce(F2idIn);
                    }
                    catch
                    {

                    }
                    try
                    {
                        Force3In = model.GetForce(F3idIn);
                    }
                    catch
                    {

                    }
                    if (forceSetTypeIn == ForceSetType.Monomial)
                    {
                        forceSetIn = new ForceSet(Force1In, model.Designdomain);
                    }
                    else if (forceSetTypeIn == ForceSetType.Binomial)
                    {
                        forceSetIn = new ForceSet(Force1In, Force2In, model.Designdomain, ConfigurationIn);
                    }
                    else if (forceSetTypeIn == ForceSetType.Trinomial)
                    {
                        forceSetIn = new ForceSet(Force1In, Force2In, Force3In, model.Designdomain, ConfigurationIn);
                    }
                    // Falls back to the origin when Actual_Point is missing, which happens only
                    // for a step written without a policy.
                    Point3d pointIn = new Point3d();
                    if (reader.ItemExists("Actual_Point", i))
                    {
                        pointIn = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("Actual_Point", i));
                    }

                    //ENTROPY RATE APPLIED
                    EntropyRate entRIn = EntropyRate.Undefined;
                    // Stored, like EntropyRate, as the enum integer minus one.
                    if (reader.ItemExists("Actual_EntropyRate", i))
                    {
                        entRIn = TransformationHelper.RemapEntropyRate(reader.GetInt32("Actual_EntropyRate", i));
                    }


                    // The step is recorded and replayed on the model as it was applied; any part
                    // whose rule came back Undefined is recorded as null.
                    int key = reader.GetInt32("PoliciesHistoryInt", i);
                    // The parts are passed in the same order as the tuple items Write reads them
                    // from, Item1 through Item7.
                    model.UpdatePoliciesHistory(forceS, nodeP, forceI, forceSetIn, pointIn, entR, entRIn);
                    // The step's vectors are taken by its key. A key absent from forcesHistory
                    // makes this indexer throw KeyNotFoundException, which ends the Read with
                    // Value null.
                    model.SaveRebuildInfo(forcesHistory[key]);
                    // Runs after the record and the rebuild info are saved, and applies the step
                    // to model, so the next step's force lookups act on the result.
                    model.UpdateModel(forcesHistory[key], forceSetIn, pointIn);
                }
            }
        }

        // This assignment is reached only when the replay finishes; it replaces the null set at
        // the start.
        Value = model;
        return true;
    }

    #endregion
}
