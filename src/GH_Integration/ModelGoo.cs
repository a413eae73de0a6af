namespace Libra.GH_Integration;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Libra.Core;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Grasshopper wrapper around a Model: validity means the model is not empty, casts and duplicates
/// hand out copies, and Write/Read save and restore the model as indexed keys in the document file.
/// </summary>
public class ModelGoo : GH_Goo<Model>
{
    #region Declartions

    /// <summary>
    /// A default goo holds an empty Model rather than null, so IsValid and the other members can
    /// call into Value without a null check.
    /// </summary>
    public ModelGoo() : base()
    {
        this.Value = new Model();
    }
    public ModelGoo(Model model) : base(model){}

    /// <summary>
    /// Copy constructor: the new goo gets its own duplicate of the model, so edits to one do not
    /// reach the other.
    /// </summary>
    public ModelGoo(ModelGoo other_model)
    {
        this.Value = other_model.Value.Duplicate();
    }

    public ModelGoo DuplicateModelWithDomain()
    {
        return new ModelGoo(this);
    }

    public override bool IsValid
    {
        get
        {
            return !this.Value.IsEmpty();
        }
    }
    public override string IsValidWhyNot
    {
        get
        {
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

    /// <summary>
    /// An empty model is replaced by a fresh empty Model instead of being duplicated.
    /// </summary>
    public override IGH_Goo Duplicate()
    {
        if (this.Value.IsEmpty())
            return new ModelGoo();
        else
            return new ModelGoo(this.Value.Duplicate());
    }

    public override string ToString()
    {
        // Empty models give null text rather than an empty string.
        if (this.Value.IsEmpty())
            return null;
        else
            return this.Value.ToString();
    }

    /// <summary>
    /// Only a Model is accepted, and it is copied so the goo never shares the caller's instance.
    /// </summary>
    public override bool CastFrom(object source)
    {
        if (source == null)
        {
            return false;
        }

        //From Model
        Model tmp = source as Model;
        if (tmp != null)
        {
            this.Value = tmp.Duplicate();
            return true;
        }

        return false;
    }
    /// <summary>
    /// Any target type a Model can be assigned to receives a duplicate, keeping the held model
    /// private to this goo.
    /// </summary>
    public override bool CastTo<TQ>(ref TQ target)
    {
        System.Type type = typeof(TQ);

        if (type.IsAssignableFrom(typeof(Model)))
        {
            target = (TQ)(object)this.Value.Duplicate();
            return true;
        }

        return false;
    }


    #endregion

    #region Serialization

    public override bool Write(GH_IWriter writer)
    {
        // An empty model writes no keys at all; Read then falls back to every default and rebuilds
        // an empty model with Id -1.
        if (!this.Value.IsEmpty())
        {
            //Model basics
            writer.SetInt32("Model_Id", this.Value.Id);
            
            //--Nodes
            writer.SetInt32("NumericNodesCount", this.Value.Nodes.Length);
            // Keys are indexed by position i, not by the element's Id, so Read walks 0..count-1
            // and relies on the counts written before each loop.
            if (this.Value.Nodes.Length > 0)
            {
                for (int i = 0; i < this.Value.Nodes.Length; i++)
                {
                    Node item = this.Value.Nodes[i];
                    writer.SetInt32("NumericNode_Id", i, item.Id);
                    writer.SetString("NumericNode_Name", i, item.Name);
                    // Coordinates are stored as a three-value double array because Point3d cannot
                    // be handed to the writer directly.
                    writer.SetDoubleArray("NumericNode_Coord", i, new double[] { item.Coord.X, item.Coord.Y, item.Coord.Z }); //Point3d doesn't implement ISerializable ... so cannot be serialised in formatter by default...
                }
            }

            //--Bars
            writer.SetInt32("BarsCount", this.Value.Bars.Length);
            if (this.Value.Bars.Length > 0)
            {
                for (int i = 0; i < this.Value.Bars.Length; i++)
                {
                    Bar item = this.Value.Bars[i];
                    writer.SetInt32("Bar_Id", i, item.Id);
                    writer.SetString("Bar_Name", i, item.Name);
                    writer.SetBoolean("Bar_InCompression", i, item.IsInCompression);
                    writer.SetDouble("Bar_Magnitude", i, item.ForceMagnitude);
                    // End nodes are written only when present; Read reads them unconditionally, so
                    // both ends must be set for the bar to load.
                    if (item.Form_a != null)
                    {
                        writer.SetInt32("Bar_FormA_Id", i, item.Form_a.Id);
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
            writer.SetInt32("ForcesCount", this.Value.Forces.Length);
            if (this.Value.Forces.Length > 0)
            {
                for (int i = 0; i < this.Value.Forces.Length; i++)
                {
                    Force item = this.Value.Forces[i];
                    writer.SetInt32("Force_Id", i, item.Id);
                    writer.SetString("Force_Name", i, item.Name);
                    writer.SetBoolean("Force_IsPushing", i, item.IsPushing);
                    // Anchor keys are skipped when there is no anchor, and Read then drops the
                    // force because its anchor id stays -1.
                    if (item.Anchor != null)
                    {
                        writer.SetInt32("Force_Anchor_Id", i, item.Anchor.Id);
                        writer.SetString("Force_Anchor_Name", i, item.Anchor.Name);
                        writer.SetDoubleArray("Force_Coord", i, new double[] { item.Anchor.Coord.X, item.Anchor.Coord.Y, item.Anchor.Coord.Z });
                    }
                    writer.SetDoubleArray("Force_Vector", i, new double[] { item.ForceVec.X, item.ForceVec.Y, item.ForceVec.Z });
                }
            }

            //--Boundary conditions
            if (this.Value.DesignDomain != null)
            {
                if (this.Value.DesignDomain.PointsIn != null)
                {
                    writer.SetInt32("DesignDomain_PointsInCount", this.Value.DesignDomain.PointsIn.Length);
                    for (int i = 0; i < this.Value.DesignDomain.PointsIn.Length; i++)
                    {
                        writer.SetDoubleArray("DesignDomain_PointsIn", i, GooUtilities.Point3dToDoubleArray(this.Value.DesignDomain.PointsIn[i]));
                    }
                }

                if (this.Value.DesignDomain.PointsOut != null)
                {
                    writer.SetInt32("DesignDomain_PointsOutCount", this.Value.DesignDomain.PointsOut.Length);
                    for (int i = 0; i < this.Value.DesignDomain.PointsOut.Length; i++)
                    {
                        writer.SetDoubleArray("DesignDomain_PointsOut", i, GooUtilities.Point3dToDoubleArray(this.Value.DesignDomain.PointsOut[i]));
                    }
                }

                if (this.Value.DesignDomain.SegmentsIn != null)
                {
                    writer.SetInt32("DesignDomain_SegmentsInCount", this.Value.DesignDomain.SegmentsIn.Length);
                    for (int i = 0; i < this.Value.DesignDomain.SegmentsIn.Length; i++)
                    {
                        // Curves are stored as byte arrays through GH_Convert so that Rhino
                        // geometry round-trips in full rather than as bare coordinates.
                        writer.SetByteArray("DesignDomain_SegmentsIn", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(this.Value.DesignDomain.SegmentsIn[i]));
                    }
                }

                if (this.Value.DesignDomain.SegmentsOut != null)
                {
                    writer.SetInt32("DesignDomain_SegmentsOutCount", this.Value.DesignDomain.SegmentsOut.Length);
                    for (int i = 0; i < this.Value.DesignDomain.SegmentsOut.Length; i++)
                    {
                        writer.SetByteArray("DesignDomain_SegmentsOut", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(this.Value.DesignDomain.SegmentsOut[i]));
                    }
                }

                if (this.Value.DesignDomain.FlatRegionsIn != null)
                {
                    writer.SetInt32("DesignDomain_RegionsInCount", this.Value.DesignDomain.FlatRegionsIn.Length);
                    for (int i = 0; i < this.Value.DesignDomain.FlatRegionsIn.Length; i++)
                    {
                        writer.SetByteArray("DesignDomain_RegionsIn", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(this.Value.DesignDomain.FlatRegionsIn[i]));
                    }
                }

                if (this.Value.DesignDomain.FlatRegionsOut != null)
                {
                    writer.SetInt32("DesignDomain_RegionsOutCount", this.Value.DesignDomain.FlatRegionsOut.Length);
                    for (int i = 0; i < this.Value.DesignDomain.FlatRegionsOut.Length; i++)
                    {
                        writer.SetByteArray("DesignDomain_RegionsOut", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(this.Value.DesignDomain.FlatRegionsOut[i]));
                    }
                }
            }

            //--Temp
            if (this.Value.Temp.Count > 0)
            {
                writer.SetInt32("TempForcesCount", this.Value.Temp.Count);
                for (int i = 0; i < this.Value.Temp.Count; i++)
                {
                    writer.SetInt32("TempForce_Index", i, this.Value.Temp[i]);
                }
            }

            //--InitialForces
            if (this.Value.InitialForces.Length > 0)
            {
                writer.SetInt32("InitialForcesCount", this.Value.InitialForces.Length);
                for (int i = 0; i < this.Value.InitialForces.Length; i++)
                {
                    var item = this.Value.InitialForces[i];
                    writer.SetInt32("InitialForce_Id", i, item.Id);
                    writer.SetString("InitialForce_Name", i, item.Name);
                    writer.SetBoolean("InitialForce_IsPushing", i, item.IsPushing);
                    if (this.Value.InitialForces[i].Anchor != null)
                    {
                        writer.SetInt32("InitialForce_Anchor_Id", i, item.Anchor.Id);
                        writer.SetString("InitialForce_Anchor_Name", i, item.Anchor.Name);
                        writer.SetDoubleArray("InitialForce_Coord", i, new double[] { item.Anchor.Coord.X, item.Anchor.Coord.Y, item.Anchor.Coord.Z });
                    }
                    writer.SetDoubleArray("InitialForce_Vector", i, new double[] { item.ForceVec.X, item.ForceVec.Y, item.ForceVec.Z });
                }
            }

            //--RhinoBars
            if (this.Value.RhinoBars.Count > 0)
            {
                writer.SetInt32("RhinoBarsCount", this.Value.RhinoBars.Count);
                for (int i = 0; i < this.Value.RhinoBars.Count; i++)
                {
                    writer.SetByteArray("RhinoBar", i, GH_Convert.CommonObjectToByteArray<Rhino.Runtime.CommonObject>(this.Value.RhinoBars[i]));
                }
            }


            //--Policies 
            if (this.Value.PoliciesHistory.Count > 0)
            {
                writer.SetInt32("PoliciesHistoryCount", this.Value.PoliciesHistory.Count);
                for (int i = 0; i < this.Value.PoliciesHistory.Count; i++)
                {
                    // Dictionary entries are written by position via ElementAt; the key itself is
                    // stored alongside so Read restores the mapping whatever order the entries
                    // come back in.
                    KeyValuePair<int, PolicyHistory> _item = this.Value.PoliciesHistory.ElementAt(i);
                    writer.SetInt32("PoliciesHistoryInt", i, _item.Key);
                    var item = _item.Value;

                    // Null policy entries still get their key written but nothing else, so on load
                    // they come back as a policy built from all-default values rather than as
                    // null.
                    if (!item.IsNull())
                    {
                        // POLICY

                        //NODEPLACEMENT 
                        writer.SetInt32("EntropyRate", i, ((int)item.entR) - 1);
                        writer.SetInt32("NodePlacementRule", i, (int)item.nodeP.nodePlacementRule);
                        // Each optional field sits in its own try so that a field which does not
                        // apply to the current rule, and throws when read, is skipped without
                        // losing the rest of the policy.
                        try
                        {
                            writer.SetDouble("tParameter", i, item.nodeP.tParam);
                        }
                        catch { }
                        try
                        {
                            writer.SetDouble("Angle", i, item.nodeP.angle);
                        }
                        catch { }
                        try
                        {
                            writer.SetDoubleArray("NodePlacementReferencedPoint", i, GooUtilities.Point3dToDoubleArray(item.nodeP.selectedPoint));
                        }
                        catch { }
                        try
                        {
                            writer.SetDouble("ClearanceDistance", i, item.nodeP.clearanceDistance);
                        }
                        catch { }
                        try
                        {
                            writer.SetInt32("NodePlacementSeedNumber", i, item.nodeP.seedNumber);
                        }
                        catch { }
                        //--FORCESELECTION
                        writer.SetInt32("ForceSelectionRule", i, (int)item.forceS.forceSelectionRule);
                        writer.SetInt32("ForcesetType", i, (int)item.forceS.forceSetType);
                        writer.SetInt32("TopoConfiguration", i, (int)item.forceS.topologicalConfiguration);
                        try
                        {
                            writer.SetDoubleArray("ForceSelectionReferencedPoint", i, GooUtilities.Point3dToDoubleArray(item.forceS.referencedPoint.Value));
                        }
                        catch { }
                        try
                        {
                            writer.SetBoolean("FlipForces", i, (bool)item.forceS.flipForces);
                        }
                        catch { }
                        try
                        {
                            writer.SetInt32("ForceSelectionSeedNumber", i, (int)item.forceS.seedNumber);
                        }
                        catch { }

                        // The chosen force set is written only for UserSelectedSet; Read looks for
                        // these keys only under the same rule.
                        if (item.forceS.forceSelectionRule == ForceSelectionRule.UserSelectedSet)
                        {
                            writer.SetInt32("ForceSet_Type", i, (int)item.forceS.forceSet.Type);
                            writer.SetInt32("ForceSet_Configuration", i, (int)item.forceS.forceSet.Configuration);
                            if (item.forceS.forceSet.Force1 != null)
                            {
                                writer.SetInt32("ForceSet_F1_Id", i, item.forceS.forceSet.Force1.Id);
                                writer.SetString("ForceSet_F1_Name", i, item.forceS.forceSet.Force1.Name);
                                writer.SetBoolean("ForceSet_F1_IsPushing", i, item.forceS.forceSet.Force1.IsPushing);
                                if (item.forceS.forceSet.Force1.Anchor != null)
                                {
                                    writer.SetInt32("ForceSet_F1_Anchor_Id", i, item.forceS.forceSet.Force1.Anchor.Id);
                                    writer.SetString("ForceSet_F1_Anchor_Name", i, item.forceS.forceSet.Force1.Anchor.Name);
                                    writer.SetDoubleArray("ForceSet_F1_Coord", i, new double[] { item.forceS.forceSet.Force1.Anchor.Coord.X, item.forceS.forceSet.Force1.Anchor.Coord.Y, item.forceS.forceSet.Force1.Anchor.Coord.Z });
                                }
                                writer.SetDoubleArray("ForceSet_F1_Vector", i, new double[] { item.forceS.forceSet.Force1.ForceVec.X, item.forceS.forceSet.Force1.ForceVec.Y, item.forceS.forceSet.Force1.ForceVec.Z });
                            }
                            if (item.forceS.forceSet.Force2 != null)
                            {
                                writer.SetInt32("ForceSet_F2_Id", i, item.forceS.forceSet.Force2.Id);
                                writer.SetString("ForceSet_F2_Name", i, item.forceS.forceSet.Force2.Name);
                                writer.SetBoolean("ForceSet_F2_IsPushing", i, item.forceS.forceSet.Force2.IsPushing);
                                if (item.forceS.forceSet.Force2.Anchor != null)
                                {
                                    writer.SetInt32("ForceSet_F2_Anchor_Id", i, item.forceS.forceSet.Force2.Anchor.Id);
                                    writer.SetString("ForceSet_F2_Anchor_Name", i, item.forceS.forceSet.Force2.Anchor.Name);
                                    writer.SetDoubleArray("ForceSet_F2_Coord", i, new double[] { item.forceS.forceSet.Force2.Anchor.Coord.X, item.forceS.forceSet.Force2.Anchor.Coord.Y, item.forceS.forceSet.Force2.Anchor.Coord.Z });
                                }
                                writer.SetDoubleArray("ForceSet_F2_Vector", i, new double[] { item.forceS.forceSet.Force2.ForceVec.X, item.forceS.forceSet.Force2.ForceVec.Y, item.forceS.forceSet.Force2.ForceVec.Z });
                            }
                            if (item.forceS.forceSet.Force3 != null)
                            {
                                writer.SetInt32("ForceSet_F3_Id", i, item.forceS.forceSet.Force3.Id);
                                writer.SetString("ForceSet_F3_Name", i, item.forceS.forceSet.Force3.Name);
                                writer.SetBoolean("ForceSet_F3_IsPushing", i, item.forceS.forceSet.Force3.IsPushing);
                                if (item.forceS.forceSet.Force3.Anchor != null)
                                {
                                    writer.SetInt32("ForceSet_F3_Anchor_Id", i, item.forceS.forceSet.Force3.Anchor.Id);
                                    writer.SetString("ForceSet_F3_Anchor_Name", i, item.forceS.forceSet.Force3.Anchor.Name);
                                    writer.SetDoubleArray("ForceSet_F3_Coord", i, new double[] { item.forceS.forceSet.Force3.Anchor.Coord.X, item.forceS.forceSet.Force3.Anchor.Coord.Y, item.forceS.forceSet.Force3.Anchor.Coord.Z });
                                }
                                writer.SetDoubleArray("ForceSet_F3_Vector", i, new double[] { item.forceS.forceSet.Force3.ForceVec.X, item.forceS.forceSet.Force3.ForceVec.Y, item.forceS.forceSet.Force3.ForceVec.Z });
                            }
                        }
                        //--FORCEINDETERMINACIES
                        writer.SetInt32("ForceIndeterminaciesRule", i, (int)item.forceI.forceIndeterminaciesRule);
                        // The magnitudes array is written unguarded, and Read later indexes its
                        // first two entries, so it needs at least two values here.
                        writer.SetDoubleArray("ForceIndeterminacies_Magnitudes", i, item.forceI.force_magnitudes);
                        try
                        {
                            writer.SetDouble("ForceIndeterminacies_Bounds", i, item.forceI.bound);
                        }
                        catch { }
                        try
                        {
                            writer.SetInt32("ForceIndeterminacies_SeedNumber", i, item.forceI.seedNumber);
                        }
                        catch { }
                        //--CONSTRAINTS
                        writer.SetInt32("ConstraintsCount", i, item.constraints.Count);
                        // Constraints go into a sub-chunk per policy so their own index j cannot
                        // clash with the policy index i used by every other key.
                        if(item.constraints.Count > 0)
                        {
                            // Read finds this chunk by the same name and index, and reads
                            // ConstraintsCount first to know how many entries it holds.
                            var chunkconstraint =  writer.CreateChunk("Constraints", i);
                            for (int j = 0; j<item.constraints.Count; j++)
                            {
                                chunkconstraint.SetInt32("TransformConstraint", j, (int)item.constraints[j].transformationConstraint);
                                try
                                {
                                    chunkconstraint.SetDouble("MinLength", j, item.constraints[j].minimumLength);
                                }
                                catch { }
                                try
                                {
                                    chunkconstraint.SetDouble("MaxLength", j, item.constraints[j].maximumLength);
                                }
                                catch { }
                            }
                        }


                        //ADDITIONAL VARIABLES

                        writer.SetInt32("Actual_ForceSet_Type", i, (int)item.Forceset.Type);
                        writer.SetInt32("Actual_ForceSet_Configuration", i, (int)item.Forceset.Configuration);
                        if (item.Forceset.Force1 != null)
                        {
                            writer.SetInt32("Actual_ForceSet_F1_Id", i, item.Forceset.Force1.Id);
                            writer.SetString("Actual_ForceSet_F1_Name", i, item.Forceset.Force1.Name);
                            writer.SetBoolean("Actual_ForceSet_F1_IsPushing", i, item.Forceset.Force1.IsPushing);
                            if (item.Forceset.Force1.Anchor != null)
                            {
                                writer.SetInt32("Actual_ForceSet_F1_Anchor_Id", i, item.Forceset.Force1.Anchor.Id);
                                writer.SetString("Actual_ForceSet_F1_Anchor_Name", i, item.Forceset.Force1.Anchor.Name);
                                writer.SetDoubleArray("Actual_ForceSet_F1_Coord", i, new double[] { item.Forceset.Force1.Anchor.Coord.X, item.Forceset.Force1.Anchor.Coord.Y, item.Forceset.Force1.Anchor.Coord.Z });
                            }
                            writer.SetDoubleArray("Actual_ForceSet_F1_Vector", i, new double[] { item.Forceset.Force1.ForceVec.X, item.Forceset.Force1.ForceVec.Y, item.Forceset.Force1.ForceVec.Z });
                        }
                        if (item.Forceset.Force2 != null)
                        {
                            writer.SetInt32("Actual_ForceSet_F2_Id", i, item.Forceset.Force2.Id);
                            writer.SetString("Actual_ForceSet_F2_Name", i, item.Forceset.Force2.Name);
                            writer.SetBoolean("Actual_ForceSet_F2_IsPushing", i, item.Forceset.Force2.IsPushing);
                            if (item.Forceset.Force2.Anchor != null)
                            {
                                writer.SetInt32("Actual_ForceSet_F2_Anchor_Id", i, item.Forceset.Force2.Anchor.Id);
                                writer.SetString("Actual_ForceSet_F2_Anchor_Name", i, item.Forceset.Force2.Anchor.Name);
                                writer.SetDoubleArray("Actual_ForceSet_F2_Coord", i, new double[] { item.Forceset.Force2.Anchor.Coord.X, item.Forceset.Force2.Anchor.Coord.Y, item.Forceset.Force2.Anchor.Coord.Z });
                            }
                            writer.SetDoubleArray("Actual_ForceSet_F2_Vector", i, new double[] { item.Forceset.Force2.ForceVec.X, item.Forceset.Force2.ForceVec.Y, item.Forceset.Force2.ForceVec.Z });
                        }
                        if (item.Forceset.Force3 != null)
                        {
                            writer.SetInt32("Actual_ForceSet_F3_Id", i, item.Forceset.Force3.Id);
                            writer.SetString("Actual_ForceSet_F3_Name", i, item.Forceset.Force3.Name);
                            writer.SetBoolean("Actual_ForceSet_F3_IsPushing", i, item.Forceset.Force3.IsPushing);
                            if (item.Forceset.Force3.Anchor != null)
                            {
                                writer.SetInt32("Actual_ForceSet_F3_Anchor_Id", i, item.Forceset.Force3.Anchor.Id);
                                writer.SetString("Actual_ForceSet_F3_Anchor_Name", i, item.Forceset.Force3.Anchor.Name);
                                writer.SetDoubleArray("Actual_ForceSet_F3_Coord", i, new double[] { item.Forceset.Force3.Anchor.Coord.X, item.Forceset.Force3.Anchor.Coord.Y, item.Forceset.Force3.Anchor.Coord.Z });
                            }
                            writer.SetDoubleArray("Actual_ForceSet_F3_Vector", i, new double[] { item.Forceset.Force3.ForceVec.X, item.Forceset.Force3.ForceVec.Y, item.Forceset.Force3.ForceVec.Z });
                        }

                        writer.SetDoubleArray("Actual_Point", i, GooUtilities.Point3dToDoubleArray(item.Point));


                        writer.SetInt32("Actual_EntropyRate", i, ((int)item.EntR_Applied) - 1);
                    }
                }
            }

            //--Forces history
            if (this.Value.ForcesHistory.Count > 0)
            {
                writer.SetInt32("ForcesHistoryCount", this.Value.ForcesHistory.Count);
                for (int i = 0; i < this.Value.ForcesHistory.Count; i++)
                {
                    KeyValuePair<int, Vector[]> _item = this.Value.ForcesHistory.ElementAt(i);
                    writer.SetInt32("ForceHistoryInt", i, _item.Key);
                    var item = _item.Value;
                    var itemcount = item.Length;
                    writer.SetInt32("ForceCoord3dTransformationsCount", i, itemcount);
                    // A chunk is created even for an empty vector array so the chunk indices stay
                    // in step with the entry index i.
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

    public override bool Read(GH_IReader reader)
    {
        // Value is cleared first so that if any unguarded read below throws, the goo is left empty
        // rather than holding the previous model.
        Value = null;

        // Initialize local variables
        int model_Id = -1;
        // Collections are always created, even when nothing was saved, so the restored model never
        // holds null for them.
        Storage<Node> numericNodes = new Storage<Node>();
        Storage<Bar> bars;
        Storage<Force> numericForces;
        Domain? designDomain;
        Point3d[]? pointsIn = null;
        Point3d[]? pointsOut = null;
        LineCurve[]? segmentsIn = null;
        LineCurve[]? segmentsOut = null;
        Curve[]? regionsIn = null;
        Curve[]? regionsOut = null;
        List<int> temp;
        List<Force> initialForces;
        List<LineCurve> rhinoBars;
        Dictionary<int, PolicyHistory> policiesHistory;
        Dictionary<int, Vector[]> forcesHistory;

        // Read Model Id
        if (reader.ItemExists("Model_Id"))
        {
            model_Id = reader.GetInt32("Model_Id");
        }

        // Read Nodes
        if (reader.ItemExists("NumericNodesCount"))
        {
            int nodeCount = reader.GetInt32("NumericNodesCount");
            if (nodeCount > 0)
            {
                for (int i = 0; i < nodeCount; i++)
                {
                    int nodeId = reader.GetInt32("NumericNode_Id", i);
                    double[] coord = reader.GetDoubleArray("NumericNode_Coord", i);
                    Point3d point = GooUtilities.DoubleArrayToPoint3d(coord);

                    Node node = new Node(nodeId, point);
                    string name = reader.GetString("NumericNode_Name", i);
                    node.Name = name;
                    numericNodes.Add(node);
                }
            }
        }

        // Read Bars
        bars = new Storage<Bar>();
        if (reader.ItemExists("BarsCount"))
        {
            int barCount = reader.GetInt32("BarsCount");
            if (barCount > 0)
            {
                for (int i = 0; i < barCount; i++)
                {
                    // Optional bar fields fall back to defaults when missing: Id -1, empty name,
                    // not in compression, NaN magnitude.
                    int barId = -1;
                    if (reader.ItemExists("Bar_Id", i))
                    {
                        barId = reader.GetInt32("Bar_Id", i);
                    }
                    string _name = string.Empty;
                    if (reader.ItemExists("Bar_Name", i))
                    {
                        _name = reader.GetString("Bar_Name", i);
                    }
                    bool inCompression = false;
                    if (reader.ItemExists("Bar_InCompression", i))
                    {
                        inCompression = reader.GetBoolean("Bar_InCompression", i);
                    }
                    double magnitude = double.NaN;
                    if (reader.ItemExists("Bar_Magnitude", i))
                    {
                        magnitude = reader.GetDouble("Bar_Magnitude", i);
                    }

                    // Both end nodes are read without an ItemExists check; Write omits them when
                    // Form_a or Form_b is null, so such a bar makes this GetInt32 fail on load.
                    int formAid = reader.GetInt32("Bar_FormA_Id", i);
                    double[] formAcoord = reader.GetDoubleArray("Bar_FormA_Coord", i);
                    Node formA = new Node(formAid, GooUtilities.DoubleArrayToPoint3d(formAcoord));
                    int formBid = reader.GetInt32("Bar_FormB_Id", i);
                    double[] formBcoord = reader.GetDoubleArray("Bar_FormB_Coord", i);
                    Node formB = new Node(formBid, GooUtilities.DoubleArrayToPoint3d(formBcoord));
                    Bar bar = new Bar(barId, formA, formB)
                    {
                        Name = _name,
                        _isInCompression = inCompression,
                        _magnitude = magnitude
                    };
                    bars.Add(bar);
                }
            }
        }

        // Read Force
        numericForces = new Storage<Force>();
        if (reader.ItemExists("ForcesCount"))
        {
            int forceCount = reader.GetInt32("ForcesCount");
            if (forceCount > 0)
            {
                for (int i = 0; i < forceCount; i++)
                {
                    int forceId = -1;
                    if (reader.ItemExists("Force_Id", i))
                    {
                        forceId = reader.GetInt32("Force_Id", i);
                    }
                    string forceName = string.Empty;
                    if (reader.ItemExists("Force_Name", i))
                    {
                        forceName = reader.GetString("Force_Name", i);
                    }
                    bool forceIsPushing = false;
                    if (reader.ItemExists("Force_IsPushing", i))
                    {
                        forceIsPushing = reader.GetBoolean("Force_IsPushing", i);
                    }
                    int anchorId = -1;
                    if (reader.ItemExists("Force_Anchor_Id", i))
                    {
                        anchorId = reader.GetInt32("Force_Anchor_Id", i);
                    }
                    string anchorName = string.Empty;
                    if (reader.ItemExists("Force_Anchor_Name", i))
                    {
                        anchorName = reader.GetString("Force_Anchor_Name", i);
                    }

                    Point3d coord = new Point3d();
                    if (reader.ItemExists("Force_Coord", i))
                    {
                        coord = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("Force_Coord", i));
                    }
                    Vector forceVec = new Vector();
                    if (reader.ItemExists("Force_Vector", i))
                    {
                        forceVec = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("Force_Vector", i));
                    }

                    // Forces are kept only when both their id and anchor id were read; a force
                    // saved without an anchor (Write skips the anchor keys when Anchor is null) is
                    // dropped on load, so Forces may come back shorter than it was saved.
                    if (forceId >= 0 && anchorId >= 0)
                    {
                        Force _newForce = new Force(forceId, forceVec, new Node(anchorId, coord) { Name = anchorName }, forceIsPushing);
                        _newForce.Name = forceName;
                        numericForces.Add(_newForce);
                    }
                }
            }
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
        // The domain is rebuilt only when all six parts were stored; Write skips any null part, so
        // a domain with even one null array loads as no domain at all.
        if (pointsIn != null && pointsOut != null && segmentsIn != null && segmentsOut != null &&
        regionsIn != null && regionsOut != null)
            designDomain = new Domain(pointsIn, pointsOut, segmentsIn, segmentsOut, regionsIn, regionsOut, false);

        // Read Temp Forces
        temp = new List<int>();
        if (reader.ItemExists("TempForcesCount"))
        {
            int tempCount = reader.GetInt32("TempForcesCount");
            for (int i = 0; i < tempCount; i++)
            {
                temp.Add(reader.GetInt32("TempForce_Index", i));
            }
        }

        // Read Initial Forces
        initialForces = new List<Force>();
        if (reader.ItemExists("InitialForcesCount"))
        {
            int initialForceCount = reader.GetInt32("InitialForcesCount");
            for (int i = 0; i < initialForceCount; i++)
            {
                int forceId = -1;
                if (reader.ItemExists("InitialForce_Id", i))
                {
                    forceId = reader.GetInt32("InitialForce_Id", i);
                }
                string forceName = string.Empty;
                if (reader.ItemExists("InitialForce_Name", i))
                {
                    forceName = reader.GetString("InitialForce_Name", i);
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
                string anchorName = string.Empty;
                if (reader.ItemExists("InitialForce_Anchor_Name", i))
                {
                    anchorName = reader.GetString("InitialForce_Anchor_Name", i);
                }
                Point3d coord = new Point3d();
                if (reader.ItemExists("InitialForce_Coord", i))
                {
                    coord = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("InitialForce_Coord", i));
                }
                Vector forceVec = new Vector();
                if (reader.ItemExists("InitialForce_Vector", i))
                {
                    forceVec = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("InitialForce_Vector", i));
                }
                // Same filter as for Forces: initial forces without a stored id or anchor are
                // skipped, so the restored array can be shorter than the saved one.
                if (forceId >= 0 && anchorId >= 0)
                {
                    Force _newForce = new Force(forceId, forceVec, new Node(anchorId, coord) { Name = anchorName }, forceIsPushing);
                    _newForce.Name = forceName;
                    initialForces.Add(_newForce);
                }
            }
        }

        // Read Rhino Bars
        rhinoBars = new List<LineCurve>();
        if (reader.ItemExists("RhinoBarsCount"))
        {
            int rhinoBarsCount = reader.GetInt32("RhinoBarsCount");
            for (int i = 0; i < rhinoBarsCount; i++)
            {
                rhinoBars.Add(GH_Convert.ByteArrayToCommonObject<LineCurve>(reader.GetByteArray("RhinoBar", i)));
            }
        }
        // Read Policies History
        policiesHistory = new Dictionary<int, PolicyHistory>();
        if (reader.ItemExists("PoliciesHistoryCount"))
        {
            int policiesCount = reader.GetInt32("PoliciesHistoryCount");
            if (policiesCount > 0)
            {
                for (int i = 0; i < policiesCount; i++)
                {
                    EntropyRate entR = EntropyRate.Undefined;
                    if (reader.ItemExists("EntropyRate", i))
                    {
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
                    // With no stored rule the node placement stays null; otherwise the constructor
                    // is picked by rule, each reading only the fields that rule uses.
                    if (nodePlacementRule != NodePlacementRule.Undefined)
                    {
                        if (nodePlacementRule == NodePlacementRule.UserSelectedPt)
                        {
                            Point3d np_referencepoint = new Point3d();
                            if (reader.ItemExists("NodePlacementReferencedPoint", i))
                            {
                                np_referencepoint = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("NodePlacementReferencedPoint", i));
                            }
                            nodeP = new NodePlacement(np_referencepoint);
                        }
                        else if (nodePlacementRule == NodePlacementRule.Random)
                        {
                            int np_seednumber = -1;
                            if (reader.ItemExists("NodePlacementSeedNumber", i))
                            {
                                np_seednumber = reader.GetInt32("NodePlacementSeedNumber", i);
                            }
                            // A missing clearance distance reaches this constructor as NaN, and a
                            // missing seed as -1.
                            nodeP = new NodePlacement((double)clearanceDistance, np_seednumber);
                        }
                        else if (nodePlacementRule == NodePlacementRule.UserSelectedParam)
                        {
                            double np_tparam = double.NaN;
                            if (reader.ItemExists("tParameter", i))
                            {
                                np_tparam = reader.GetDouble("tParameter", i);
                            }
                            nodeP = new NodePlacement((double)clearanceDistance, np_tparam);
                        }
                        else if (nodePlacementRule == NodePlacementRule.NoNode)
                        {
                            double np_angle = double.NaN;
                            if (reader.ItemExists("Angle", i))
                            {
                                np_angle = reader.GetDouble("Angle", i);
                            }
                            nodeP = new(nodePlacementRule, (double)clearanceDistance, np_angle);
                        }
                        else
                        {
                            // For other rules a NaN clearance means none was stored, so the
                            // rule-only constructor is used.
                            if (double.IsNaN(clearanceDistance))
                            {
                                nodeP = new NodePlacement(nodePlacementRule);
                            }
                            else
                            {
                                nodeP = new NodePlacement(nodePlacementRule, (double)clearanceDistance);
                            }
                        }
                    }

                    //FORCESELECTION
                    ForceSelection? forceS = null;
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
                        string F1Name = string.Empty;
                        if (reader.ItemExists("ForceSet_F1_Name", i))
                        {
                            F1Name = reader.GetString("ForceSet_F1_Name", i);
                        }
                        bool F1IsPushing = false;
                        if (reader.ItemExists("ForceSet_F1_IsPushing", i))
                        {
                            F1IsPushing = reader.GetBoolean("ForceSet_F1_IsPushing", i);
                        }
                        int F1AnchorId = -1;
                        if (reader.ItemExists("ForceSet_F1_Anchor_Id", i))
                        {
                            F1AnchorId = reader.GetInt32("ForceSet_F1_Anchor_Id", i);
                        }
                        string F1AnchorName = string.Empty;
                        if (reader.ItemExists("ForceSet_F1_Anchor_Name", i))
                        {
                            F1AnchorName = reader.GetString("ForceSet_F1_Anchor_Name", i);
                        }
                        Point3d F1coord = new Point3d();
                        if (reader.ItemExists("ForceSet_F1_Coord", i))
                        {
                            F1coord = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("ForceSet_F1_Coord", i));
                        }
                        Vector F1forceVec = new Vector();
                        if (reader.ItemExists("ForceSet_F1_Vector", i))
                        {
                            F1forceVec = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("ForceSet_F1_Vector", i));
                        }
                        int F2id = -1;
                        if (reader.ItemExists("ForceSet_F2_Id", i))
                        {
                            F2id = reader.GetInt32("ForceSet_F2_Id", i);
                        }
                        string F2Name = string.Empty;
                        if (reader.ItemExists("ForceSet_F2_Name", i))
                        {
                            F2Name = reader.GetString("ForceSet_F2_Name", i);
                        }
                        bool F2IsPushing = false;
                        if (reader.ItemExists("ForceSet_F2_IsPushing", i))
                        {
                            F2IsPushing = reader.GetBoolean("ForceSet_F2_IsPushing", i);
                        }
                        int F2AnchorId = -1;
                        if (reader.ItemExists("ForceSet_F2_Anchor_Id", i))
                        {
                            F2AnchorId = reader.GetInt32("ForceSet_F2_Anchor_Id", i);
                        }
                        string F2AnchorName = string.Empty;
                        if (reader.ItemExists("ForceSet_F2_Anchor_Name", i))
                        {
                            F2AnchorName = reader.GetString("ForceSet_F2_Anchor_Name", i);
                        }
                        Point3d F2coord = new Point3d();
                        if (reader.ItemExists("ForceSet_F2_Coord", i))
                        {
                            F2coord = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("ForceSet_F2_Coord", i));
                        }
                        Vector F2forceVec = new Vector();
                        if (reader.ItemExists("ForceSet_F2_Vector", i))
                        {
                            F2forceVec = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("ForceSet_F2_Vector", i));
                        }
                        int F3id = -1;
                        if (reader.ItemExists("ForceSet_F3_Id", i))
                        {
                            F3id = reader.GetInt32("ForceSet_F3_Id", i);
                        }
                        string F3Name = string.Empty;
                        if (reader.ItemExists("ForceSet_F3_Name", i))
                        {
                            F3Name = reader.GetString("ForceSet_F3_Name", i);
                        }
                        bool F3IsPushing = false;
                        if (reader.ItemExists("ForceSet_F3_IsPushing", i))
                        {
                            F3IsPushing = reader.GetBoolean("ForceSet_F3_IsPushing", i);
                        }
                        int F3AnchorId = -1;
                        if (reader.ItemExists("ForceSet_F3_Anchor_Id", i))
                        {
                            F3AnchorId = reader.GetInt32("ForceSet_F3_Anchor_Id", i);
                        }
                        string F3AnchorName = string.Empty;
                        if (reader.ItemExists("ForceSet_F3_Anchor_Name", i))
                        {
                            F3AnchorName = reader.GetString("ForceSet_F3_Anchor_Name", i);
                        }
                        Point3d F3coord = new Point3d();
                        if (reader.ItemExists("ForceSet_F3_Coord", i))
                        {
                            F3coord = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("ForceSet_F3_Coord", i));
                        }
                        Vector F3forceVec = new Vector();
                        if (reader.ItemExists("ForceSet_F3_Vector", i))
                        {
                            F3forceVec = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("ForceSet_F3_Vector", i));
                        }
                        Force? Force1 = null;
                        Force? Force2 = null;
                        Force? Force3 = null;
                        // Each force of the set is built in its own try so that a force which was
                        // never written (id and anchor left at -1) is simply left null instead of
                        // stopping the policy from loading.
                        try
                        {
                            Force newF1 = new Force(F1id, F1forceVec, new Node(F1AnchorId, F1coord) { Name = F1AnchorName }, F1IsPushing);
                            newF1.Name = F1Name;
                            Force1 = newF1;
                        }
                        catch
                        {

                        }
                        try
                        {
                            Force newF2 = new Force(F2id, F2forceVec, new Node(F2AnchorId, F2coord) { Name = F2AnchorName }, F2IsPushing);
                            newF2.Name = F2Name;
                            Force2 = newF2;
                        }
                        catch
                        {

                        }
                        try
                        {
                            Force newF3 = new Force(F3id, F3forceVec, new Node(F3AnchorId, F3coord) { Name = F3AnchorName }, F3IsPushing);
                            newF3.Name = F3Name;
                            Force3 = newF3;
                        }
                        catch
                        {

                        }
                        // Only as many forces as the stored set type needs are handed to ForceSet;
                        // with an Undefined type the empty ForceSet created above is kept.
                        if (forceSetTypeInSet == ForceSetType.Monomial)
                        {
                            forceSet = new ForceSet(Force1);
                        }
                        else if (forceSetTypeInSet == ForceSetType.Binomial)
                        {
                            forceSet = new ForceSet(Force1, Force2, Configuration);
                        }
                        else if (forceSetTypeInSet == ForceSetType.Trinomial)
                        {
                            forceSet = new ForceSet(Force1, Force2, Force3, Configuration);
                        }
                    }

                    // A force selection is rebuilt only when rule, set type and configuration all
                    // remapped to defined values; if any one is Undefined the selection stays null
                    // even for UserSelectedSet, whose force set was already read above.
                    if (forceSelectionRule != ForceSelectionRule.Undefined && forceSetType != ForceSetType.Undefined && topoConfiguration != TopologicalConfiguration.Undefined)
                    {
                        if (forceSelectionRule == ForceSelectionRule.UserSelectedSet)
                        {
                            forceS = new ForceSelection(forceSet);
                        }
                        else if (forceSelectionRule == ForceSelectionRule.ProximityToUserSelectedPoint)
                        {
                            Point3d fs_referencepoint = new Point3d();
                            if (reader.ItemExists("ForceSelectionReferencedPoint", i))
                            {
                                fs_referencepoint = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("ForceSelectionReferencedPoint", i));
                            }
                            forceS = new ForceSelection(forceSetType, topoConfiguration, fs_referencepoint, flipForces: flipForces);
                        }
                        else if (forceSelectionRule == ForceSelectionRule.Random)
                        {
                            forceS = new ForceSelection(forceSelectionRule, forceSetType, topoConfiguration, (int)fs_seednumber, flipForces: flipForces);
                        }
                        else
                        {
                            forceS = new ForceSelection(forceSelectionRule, forceSetType, topoConfiguration, flipForces: flipForces);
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
                        // Only the first two stored magnitudes are used, so the array written by
                        // Write must hold at least two values; a shorter array throws here and
                        // aborts the whole Read.
                        forceI = new ForceIndeterminacies(force_magnitudes[0], force_magnitudes[1]);
                        forceI.forceIndeterminaciesRule = forceIndeterminaciesRule;
                        // Bound and seed are assigned in separate tries so one failing assignment
                        // does not lose the other or the policy.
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

                    //CONSTRAINTS
                    List<TransformationConstraint> constraints = new ();
                    if (reader.ItemExists("ConstraintsCount", i))
                    {
                        int countConstraints = reader.GetInt32("ConstraintsCount", i);
                        if(countConstraints > 0)
                        {
                            // The chunk is only looked up when the count is positive, matching
                            // Write, which only creates it then.
                            GH_IReader chunker = reader.FindChunk("Constraints", i);
                            for (int j = 0; j < countConstraints; j++)
                            {
                                Constraint constraint = Constraint.Undefined;
                                if (chunker.ItemExists("TransformConstraint", j))
                                {
                                    constraint = TransformationHelper.RemapTransformationConstraint(chunker.GetInt32("TransformConstraint", j));
                                }
                                double mincon = double.NaN;
                                if (chunker.ItemExists("MinLength", j))
                                {
                                    mincon = (double)chunker.GetDouble("MinLength", j);
                                }
                                double maxcon = double.NaN;
                                if (chunker.ItemExists("MaxLength", j))
                                {
                                    maxcon = (double)chunker.GetDouble("MaxLength", j);
                                }
                                // Constraints whose kind cannot be remapped are dropped; missing
                                // lengths are passed on as NaN.
                                if (constraint != Constraint.Undefined)
                                {
                                    constraints.Add(new TransformationConstraint(constraint, mincon, maxcon));
                                }
                            }
                        }
                        
                    }

                    //VARIABLES OF THE TRANSFORMATION
                    ForceSet forceSetIn = new ();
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
                    string F1NameIn = string.Empty;
                    if (reader.ItemExists("Actual_ForceSet_F1_Name", i))
                    {
                        F1NameIn = reader.GetString("Actual_ForceSet_F1_Name", i);
                    }
                    bool F1IsPushingIn = false;
                    if (reader.ItemExists("Actual_ForceSet_F1_IsPushing", i))
                    {
                        F1IsPushingIn = reader.GetBoolean("Actual_ForceSet_F1_IsPushing", i);
                    }
                    int F1AnchorIdIn = -1;
                    if (reader.ItemExists("Actual_ForceSet_F1_Anchor_Id", i))
                    {
                        F1AnchorIdIn = reader.GetInt32("Actual_ForceSet_F1_Anchor_Id", i);
                    }
                    string F1AnchorNameIn = string.Empty;
                    if (reader.ItemExists("Actual_ForceSet_F1_Anchor_Name", i))
                    {
                        F1AnchorNameIn = reader.GetString("Actual_ForceSet_F1_Anchor_Name", i);
                    }
                    Point3d F1coordIn = new Point3d();
                    if (reader.ItemExists("Actual_ForceSet_F1_Coord", i))
                    {
                        F1coordIn = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("Actual_ForceSet_F1_Coord", i));
                    }
                    Vector F1forceVecIn = new Vector();
                    if (reader.ItemExists("Actual_ForceSet_F1_Vector", i))
                    {
                        F1forceVecIn = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("Actual_ForceSet_F1_Vector", i));
                    }
                    int F2idIn = -1;
                    if (reader.ItemExists("Actual_ForceSet_F2_Id", i))
                    {
                        F2idIn = reader.GetInt32("Actual_ForceSet_F2_Id", i);
                    }
                    string F2NameIn = string.Empty;
                    if (reader.ItemExists("Actual_ForceSet_F2_Name", i))
                    {
                        F2NameIn = reader.GetString("Actual_ForceSet_F2_Name", i);
                    }
                    bool F2IsPushingIn = false;
                    if (reader.ItemExists("Actual_ForceSet_F2_IsPushing", i))
                    {
                        F2IsPushingIn = reader.GetBoolean("Actual_ForceSet_F2_IsPushing", i);
                    }
                    int F2AnchorIdIn = -1;
                    if (reader.ItemExists("Actual_ForceSet_F2_Anchor_Id", i))
                    {
                        F2AnchorIdIn = reader.GetInt32("Actual_ForceSet_F2_Anchor_Id", i);
                    }
                    string F2AnchorNameIn = string.Empty;
                    if (reader.ItemExists("Actual_ForceSet_F2_Anchor_Name", i))
                    {
                        F2AnchorNameIn = reader.GetString("Actual_ForceSet_F2_Anchor_Name", i);
                    }
                    Point3d F2coordIn = new Point3d();
                    if (reader.ItemExists("Actual_ForceSet_F2_Coord", i))
                    {
                        F2coordIn = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("Actual_ForceSet_F2_Coord", i));
                    }
                    Vector F2forceVecIn = new Vector();
                    if (reader.ItemExists("Actual_ForceSet_F2_Vector", i))
                    {
                        F2forceVecIn = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("Actual_ForceSet_F2_Vector", i));
                    }
                    int F3idIn = -1;
                    if (reader.ItemExists("Actual_ForceSet_F3_Id", i))
                    {
                        F3idIn = reader.GetInt32("Actual_ForceSet_F3_Id", i);
                    }
                    string F3NameIn = string.Empty;
                    if (reader.ItemExists("Actual_ForceSet_F3_Name", i))
                    {
                        F3NameIn = reader.GetString("Actual_ForceSet_F3_Name", i);
                    }
                    bool F3IsPushingIn = false;
                    if (reader.ItemExists("Actual_ForceSet_F3_IsPushing", i))
                    {
                        F3IsPushingIn = reader.GetBoolean("Actual_ForceSet_F3_IsPushing", i);
                    }
                    int F3AnchorIdIn = -1;
                    if (reader.ItemExists("Actual_ForceSet_F3_Anchor_Id", i))
                    {
                        F3AnchorIdIn = reader.GetInt32("Actual_ForceSet_F3_Anchor_Id", i);
                    }
                    string F3AnchorNameIn = string.Empty;
                    if (reader.ItemExists("Actual_ForceSet_F3_Anchor_Name", i))
                    {
                        F3AnchorNameIn = reader.GetString("Actual_ForceSet_F3_Anchor_Name", i);
                    }
                    Point3d F3coordIn = new Point3d();
                    if (reader.ItemExists("Actual_ForceSet_F3_Coord", i))
                    {
                        F3coordIn = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("Actual_ForceSet_F3_Coord", i));
                    }
                    Vector F3forceVecIn = new Vector();
                    if (reader.ItemExists("Actual_ForceSet_F3_Vector", i))
                    {
                        F3forceVecIn = GooUtilities.DoubleArrayToVector(reader.GetDoubleArray("Actual_ForceSet_F3_Vector", i));
                    }
                    Force? Force1In = null;
                    Force? Force2In = null;
                    Force? Force3In = null;
                    // Same pattern as the selected set: each recorded force is built on its own
                    // and left null if its construction throws.
                    try
                    {
                        Force newF1 = new Force(F1idIn, F1forceVecIn, new Node(F1AnchorIdIn, F1coordIn) { Name = F1AnchorNameIn }, F1IsPushingIn);
                        newF1.Name = F1NameIn;
                        Force1In = newF1;
                    }
                    catch
                    {

                    }
                    try
                    {
                        Force newF2 = new Force(F2idIn, F2forceVecIn, new Node(F2AnchorIdIn, F2coordIn) { Name = F2AnchorNameIn }, F2IsPushingIn);
                        newF2.Name = F2NameIn;
                        Force2In = newF2;
                    }
                    catch
                    {

                    }
                    try
                    {
                        Force newF3 = new Force(F3idIn, F3forceVecIn, new Node(F3AnchorIdIn, F3coordIn) { Name = F3AnchorNameIn }, F3IsPushingIn);
                        newF3.Name = F3NameIn;
                        Force3In = newF3;
                    }
                    catch
                    {

                    }
                    // The recorded set is rebuilt from its own stored type, independent of the
                    // policy's selection rule, because Write saves it for every non-null policy.
                    if (forceSetTypeIn == ForceSetType.Monomial)
                    {
                        forceSetIn = new ForceSet(Force1In);
                    }
                    else if (forceSetTypeIn == ForceSetType.Binomial)
                    {
                        forceSetIn = new ForceSet(Force1In, Force2In, ConfigurationIn);
                    }
                    else if (forceSetTypeIn == ForceSetType.Trinomial)
                    {
                        forceSetIn = new ForceSet(Force1In, Force2In, Force3In, ConfigurationIn);
                    }
                    Point3d pointIn = new Point3d();
                    if (reader.ItemExists("Actual_Point", i))
                    {
                        pointIn = GooUtilities.DoubleArrayToPoint3d(reader.GetDoubleArray("Actual_Point", i));
                    }

                    //ENTROPY RATE APPLIED
                    EntropyRate entRIn = EntropyRate.Undefined;
                    if (reader.ItemExists("Actual_EntropyRate", i))
                    {
                        entRIn = TransformationHelper.RemapEntropyRate(reader.GetInt32("Actual_EntropyRate", i));
                    }


                    // The policy is rebuilt from the pieces read above; any part whose rule came
                    // back Undefined is passed as null, so a policy saved with an unrecognised
                    // rule loads with that part missing rather than failing the whole read.
                    policiesHistory[reader.GetInt32("PoliciesHistoryInt", i)] = new PolicyHistory(new Policy(forceS, nodeP, forceI, entR, constraints), forceSetIn, pointIn, entRIn);
                }
            }
        }

        // Read Forces History
        forcesHistory = new Dictionary<int, Vector[]>();
        if (reader.ItemExists("ForcesHistoryCount"))
        {
            int forceHistCount = reader.GetInt32("ForcesHistoryCount");
            if (forceHistCount > 0)
            {
                for (int i = 0; i < forceHistCount; i++)
                {
                    // The count and the chunk are looked up by the same index i, so the per-entry
                    // writes in Write must keep count and chunk under matching indices.
                    int commitCount = reader.GetInt32("ForceCoord3dTransformationsCount", i);
                    GH_IReader chunk = reader.FindChunk("ForceCoord3dTransformations", i);
                    Vector[] history = new Vector[commitCount];
                    for (int j = 0; j < commitCount; j++)
                    {
                        history[j] = GooUtilities.DoubleArrayToVector(chunk.GetDoubleArray("ForceCoord3d", j));
                    }
                    // The history key is read after its vectors; a repeated key overwrites the
                    // earlier entry instead of throwing, since the indexer is used rather than
                    // Add.
                    forcesHistory[reader.GetInt32("ForceHistoryInt", i)] = history;
                }
            }
        }

        // The model is assembled through its fields directly, so no validation or copying runs on
        // the restored data.
        Value = new Model()
        {
            _id = model_Id,
            _nodes = numericNodes,
            _bars = bars,
            _forces = numericForces,
            _designDomain = designDomain,
            _temp = temp,
            _initialForces = initialForces.ToArray(),
            _rhinoBars = rhinoBars,
            _policiesHistory = policiesHistory,
            _forcesHistory = forcesHistory
        };
        // Returns true whenever no read threw; entries skipped by the filters above are not
        // reported.
        return true;
    }

    #endregion
}
