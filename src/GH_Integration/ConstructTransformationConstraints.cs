/*
 * Grasshopper component that turns an integer constraint index into a TransformationConstraint
 * output and reshapes its own inputs to match. When first placed with nothing wired to input 0, it
 * builds a value list of constraint names and wires it in. Each solve resets the stored
 * constraint, reads and remaps the index, and, for the two bar-length kinds, reads minimum and
 * maximum lengths from inputs 1 and 2 if they exist. After the solve, VariableParameterMaintenance
 * uses the stored constraint to add those two inputs, so a newly chosen bar-length constraint gets
 * its extra inputs only once that solve has finished.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Libra.Core;



namespace Libra.GH_Integration
{

    /// <summary>
    /// Component that describes the construction of a general transformation constraint
    /// </summary>
    public class ConstructTransformationConstraints : BaseComponent, IGH_VariableParameterComponent
    {

        //Constructor
        public ConstructTransformationConstraints() : base("Construct Transformation Constraint", "Constraint",
          "Construct a transformation constraint", ComponentCategory.Transform, GH_Exposure.primary, Properties.Resources.icon_constraints) { }

        // Current transformation constraint
        Constraint transfConstraint = Constraint.Undefined;

        /// <summary>
        /// This method initialize a grasshopper slider to choose the constraint directly in Rhinoceros.
        /// </summary>
        /// <remarks>
        /// Thanks to the easter egg of https://discourse.mcneel.com/t/displaying-available-constraint-values-from-enum/83000. 
        /// </remarks>
        /// <param name="document"></param>
        public override void AddedToDocument(GH_Document document)
        {
            // A value list is created only when input 0 has no source yet.
            if (Params.Input[0].SourceCount == 0)
            {
                // Layout is run first so that the pivot of input 0, read further down to place the
                // value list, reflects the input's laid-out position.
                Attributes.ExpireLayout();
                Attributes.PerformLayout();

                var valueList = new GH_ValueList();
                // A new value list starts with its own items; they are removed so that only
                // constraint names remain.
                valueList.ListItems.Clear();
                int i = 0;
                // i counts only the names actually added, so item values are 0 and 1 in enum order
                // with Undefined skipped, and the i < 2 test lists at most two names however many
                // the enum has. These values are positions in the list, not the enum's own
                // numbers; SolveInstance hands them to RemapTransformationConstraint.
                foreach (var value in Enum.GetNames(typeof(Constraint)))
                {
                    if (value.ToString() != "Undefined" && i < 2)
                    {
                        valueList.ListItems.Add(new GH_ValueListItem(value.ToString(), i.ToString()));
                        i++;
                    }
                }

                valueList.CreateAttributes();
                valueList.NickName = "Transformation Constraint";
                document.AddObject(valueList, false);
                Params.Input[0].AddSource(valueList);
                var PivotGH = Params.Input[0].Attributes.Pivot;
                // The list sits 186 units left of and 11 units above the pivot of input 0, beside
                // the input it feeds.
                valueList.Attributes.Pivot = new System.Drawing.PointF(PivotGH.X - 186.0f, PivotGH.Y - 11.0f);
            }
            base.AddedToDocument(document);


        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            // First parameter is the rule index
            pManager.AddIntegerParameter("Transformation constraint ID", "index", "The type of transformation constraint that is requested", GH_ParamAccess.item);
            // The wire from the index source is drawn hidden on the canvas.
            pManager[0].WireDisplay = GH_ParamWireDisplay.hidden;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // TransformationConstraint is a Libra type, so the output is a generic parameter.
            pManager.AddGenericParameter("Transformation constraint", "Rule:Constraint", "Constraint related to the policy transformation", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            //=============================================
            //                  Reser
            //=============================================
            transfConstraint = Constraint.Undefined;

            //=============================================
            //                  Input
            //=============================================
            int Cindex;
            // The index is accepted when 0 ≤ Cindex ≤ (number of Constraint names − 1); for an
            // enum with four names, 0 to 3 pass while −1 and 4 warn. A wired integer can reach
            // indices the two-item value list never offers. RemapTransformationConstraint decides
            // which Constraint each index means.
            if (DA.TryGetItem<int>(0, out Cindex) && Cindex >= 0 && Cindex <= Enum.GetNames(typeof(Constraint)).Length - 1) //index is valid
                transfConstraint = TransformationHelper.RemapTransformationConstraint(Cindex);
            else
            {
                // On this path transfConstraint stays Undefined and no output is set, so the
                // maintenance after the solve leaves the inputs unchanged.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The transformation constraint is not valid.");
                return;
            }


            //=============================================
            //              Instanciate rule
            //=============================================
            TransformationConstraint TransformationConstraint = new TransformationConstraint();

            // Starts from the parameterless TransformationConstraint; only the bar-length cases
            // replace it.
            switch (transfConstraint)
            {
                // Inputs 1 and 2 are read only once maintenance has registered them; while the
                // component has just the index input, the default constraint built above is
                // output.
                case Constraint.BarLengths:

                    // Additional parameters are minLenth and maxLength
                    if (Params.Input.Count == 3)
                    {
                        double minBarLength;
                        double maxBarLength;
                        // Both lengths must be readable; if either is missing or cannot be read, a
                        // warning is raised and nothing is output.
                        if (DA.TryGetItem<double>(1, out minBarLength) == false
                            || DA.TryGetItem<double>(2, out maxBarLength) == false)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The minimum and maximum lengths are not valid.");
                            return;
                        }

                        TransformationConstraint = new TransformationConstraint(Constraint.BarLengths, minBarLength, maxBarLength);
                    }
                    break;

                // Same input handling as BarLengths; only the constraint kind passed to the
                // constructor differs.
                case Constraint.EqualBarLengths:

                    // Additional parameters are minLenth and maxLength
                    if (Params.Input.Count == 3)
                    {
                        double minBarLength;
                        double maxBarLength;
                        if (DA.TryGetItem<double>(1, out minBarLength) == false
                            || DA.TryGetItem<double>(2, out maxBarLength) == false)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The minimum and maximum lengths are not valid.");
                            return;
                        }

                        TransformationConstraint = new TransformationConstraint(Constraint.EqualBarLengths, minBarLength, maxBarLength);
                    }
                    break;

                // Any other constraint is output as the parameterless TransformationConstraint.
                default:
                    break;


            }

            DA.SetData(0, TransformationConstraint);


        }

        public override Guid ComponentGuid
        {
            // This fixed GUID identifies the component type in saved documents.
            get { return new Guid("de072a7d-57ed-4046-96ab-dd087d3ca6f7"); }
        }

        /// <summary>
        /// Runs after every solve, so the inputs follow the constraint chosen in that solve;
        /// OnParametersChanged announces that the parameter set may have changed.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            VariableParameterMaintenance();
            Params.OnParametersChanged();
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Returning false on both sides stops the user from adding or removing inputs through
            // the canvas zoom controls; inputs change only through VariableParameterMaintenance.
            return false;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Insertion is never allowed, so no parameter is ever requested here.
            return null;
        }

        /// <summary>
        /// Create a minimum valency param
        /// </summary>
        public IGH_Param CreateMinValencyParameter(GH_ParameterSide side, int index)
        {
            // Each factory builds an optional item parameter; Optional keeps an unwired input from
            // blocking the solve with a missing-input error.
            Param_Integer param = new Param_Integer();
            param.Name = "minimum Valency";
            param.NickName = "minVal";
            param.Description = "The minimum valency of node";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        /// <summary>
        /// Create a maximum valency param
        /// </summary>
        public IGH_Param CreateMaxValencyParameter(GH_ParameterSide side, int index)
        {
            Param_Integer param = new Param_Integer();
            param.Name = "maximum Valency";
            param.NickName = "maxVal";
            param.Description = "The maximum valency of node";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        /// <summary>
        /// Create a minimum angle param
        /// </summary>
        public IGH_Param CreateMinAngleParameter(GH_ParameterSide side, int index)
        {
            Param_Number param = new Param_Number();
            param.Name = "minimum Angle";
            param.NickName = "minAngle";
            param.Description = "The minimum angle of adjacent bars";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        /// <summary>
        /// Create a maximum angle param
        /// </summary>
        public IGH_Param CreateMaxAngleParameter(GH_ParameterSide side, int index)
        {
            Param_Number param = new Param_Number();
            param.Name = "maximum Angle";
            param.NickName = "maxAngle";
            param.Description = "The maximum angle of adjacent bars";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        /// <summary>
        /// Create a minimum length param
        /// </summary>
        public IGH_Param CreateMinLengthParameter(GH_ParameterSide side, int index)
        {
            // Registered as input 1 by VariableParameterMaintenance; its NickName minLength is
            // what the maintenance check compares, so changing it would make the inputs rebuild
            // after every solve.
            Param_Number param = new Param_Number();
            param.Name = "minimum Length";
            param.NickName = "minLength";
            param.Description = "The minimum length for the introduced bars";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        /// <summary>
        /// Create a maximum length param
        /// </summary>
        public IGH_Param CreateMaxLengthParameter(GH_ParameterSide side, int index)
        {
            // Registered as input 2; the maintenance check compares its NickName maxLength in the
            // same way.
            Param_Number param = new Param_Number();
            param.Name = "maximum Length";
            param.NickName = "maxLength";
            param.Description = "The maximum length for the introduced bars";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        /// <summary>
        /// Create a minimum force param
        /// </summary>
        public IGH_Param CreateMinForceParameter(GH_ParameterSide side, int index)
        {
            Param_Number param = new Param_Number();
            param.Name = "minimum Force";
            param.NickName = "minForce";
            param.Description = "The minimum axial force for the introduced bars";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        /// <summary>
        /// Create a maximum force param
        /// </summary>
        public IGH_Param CreateMaxForceParameter(GH_ParameterSide side, int index)
        {
            Param_Number param = new Param_Number();
            param.Name = "maximum Force";
            param.NickName = "maxForce";
            param.Description = "The maximum axial force for the introduced bars";
            param.Access = GH_ParamAccess.item;
            param.Optional = true;
            return param;
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Allows the parameters removed during maintenance to be destroyed.
            return true;
        }

        public void VariableParameterMaintenance()
        {
            // Only the two bar-length kinds change the inputs; for any other value, including
            // Undefined after an invalid index, the current inputs are kept.
            if (transfConstraint == Constraint.BarLengths || transfConstraint == Constraint.EqualBarLengths)
            {
                // Constraints on bar lengths

                // Modify the Params accordingly
                if (Params.Input.Count == 3 && Params.Input[1].NickName == "minLength" && Params.Input[2].NickName == "maxLength") return;

                // Removal runs from the last index down to 1, so each removal does not shift the
                // inputs still to be removed, and input 0 is never touched; for inputs [index, a,
                // b, c], i takes 3, 2, 1. Sources are cleared first so no wires stay attached to a
                // removed parameter.
                for (int i = Params.Input.Count - 1; i > 0; i--)
                {
                    Params.Input[i].Sources.Clear();
                    Params.UnregisterInputParameter(Params.Input[i]);
                }
                // Registering appends, so after the loop minLength sits at index 1 and maxLength
                // at index 2, the indices SolveInstance reads.
                Params.RegisterInputParam(CreateMinLengthParameter(GH_ParameterSide.Input, 1));
                Params.RegisterInputParam(CreateMaxLengthParameter(GH_ParameterSide.Input, 2));
            }

        }

    }
}
