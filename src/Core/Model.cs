/*
 * Holds a model of three linked diagrams and records its changes in an operation tree so they can
 * be undone and redone. Numeric nodes make up the topological diagram and, as real nodes, the form
 * diagram; alphabetic nodes make up the force diagram; bars, forces and edges link them. Each
 * low-level change is a Core_ method that checks its arguments, flags a BaseOperation, stores the
 * values it needs and runs it through operation.Do, so the first run and a later redo share one
 * code path. Higher methods bracket several such calls between FlagOperationStart and
 * FlagOperationEnd, which nests them under one top-level step. UndoRedo replays the base
 * operations of whole steps backwards or forwards against the model, and the copy constructor
 * clones the elements, the record tree and the element id counter.
 */
using Grasshopper.GUI.Canvas;
using GH_IO.Types;
using Libra.GH_Integration;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Libra.Core
{

    /// <summary>
    /// Elements are stored by kind and linked through lists on nodes, bars, forces and edges.
    /// Core_CreateBar, Core_CreateForce and Core_CreateEdge add links on both sides, and the copy
    /// constructor rebuilds all links from edges, bars and forces. Changes made through the Core_
    /// methods are recorded; changes made any other way are not in the record and UndoRedo cannot
    /// reverse them.
    /// </summary>
    public class Model
    {
        #region Id
        /// <summary>
        /// Counts models created in this process. Both constructors take the current value as Id
        /// and then increment it, so a copy never shares the Id of its source.
        /// </summary>
        private static int nextId = 0;     
        public readonly int Id;
        #endregion

        #region definition of storages
        /// <summary>
        /// The storage of virtual _numericNodes. Never empty, always contains the node at infinity which is _numericNodes[0]
        /// </summary>
        private readonly Storage<NumericNode> numericNodes;
        /// <summary>
        /// These storages are used through element ids: Contains(id), the indexer and Remove(id).
        /// Every created element draws its id from the one nextElementId counter, which lets the
        /// Model indexer search the storages in turn and return the first hit.
        /// </summary>
        private readonly Storage<AlphabeticNode> alphabeticNodes;
        private readonly Storage<Bar> bars;
        private readonly Storage<Force> forces;
        private readonly Storage<Edge> edges;

        /// <summary>
        /// The next id to hand out, shared by nodes, bars, forces and edges. Each create Do uses it
        /// and increments it, and each create Undo decrements it. Because undo runs steps and their
        /// base operations last-first, the decrement returns the counter to the value the create
        /// saw, so a redo recreates the element under the same id that later recorded operations
        /// refer to.
        /// </summary>
        private int nextElementId = 0;
        #endregion

        #region recorder
        /// <summary>
        /// Prefix for force names: default names are F_ plus the current force count, and
        /// ChangeNameOfForce turns a number string such as 7 into F_7.
        /// </summary>
        public static readonly string forcePrefix = "F_";

        /// <summary>
        /// Each model has its own recorder; the copy constructor builds a new one from the source's
        /// tree rather than sharing it.
        /// </summary>
        public readonly ModelRecorder Recorder;

        /// <summary>
        /// Keeps the operation tree. The top-level children of the root are the steps that undo and
        /// redo act on, standard operations group nested calls, and base operations are leaves that
        /// carry the Do and Undo delegates. A step is either a lone base operation flagged while
        /// nothing is open or a standard operation with everything nested inside it.
        /// </summary>
        public class ModelRecorder
        {
            /// <summary>
            /// The tier node of the recordTree is a mother operation, serving as the model base
            /// </summary>
            private readonly TreeNode<Operation> recordTree;
            /// <summary>
            /// Where new operations attach: the root when no operation is open, otherwise the
            /// innermost StandardOperation opened by FlagOperationStart.
            /// </summary>
            private TreeNode<Operation> currentNode;
            /// <summary>
            /// Depth of open FlagOperationStart calls. Zero means the next operation becomes a
            /// top-level step; FlagOperationStart raises it and FlagOperationEnd lowers it.
            /// </summary>
            private int currentOperationLevel = 0;

            internal ModelRecorder()
            {
                // The root holds nothing to undo; UndoRedo and the step printers act only on its
                // children.
                recordTree = new TreeNode<Operation>(new MotherOperation("Bare Model"));
                currentNode = recordTree;
            }

            /// <summary>
            /// Builds an independent tree, operation by operation through CopyOperation, so undoing
            /// in the copy changes operation statuses there and not in the source.
            /// </summary>
            internal ModelRecorder(ModelRecorder to_copy)
            {
                if (currentOperationLevel != 0) 
                    throw new InvalidOperationException("Cannot copy the recorder while it is running.");

                // DepthFirstTraverse maps each operation to a new one and returns a tree of the
                // same shape, the same way PrintTree builds its string tree. The copy's
                // currentNode is its root, so the next operation on the copy becomes a new
                // top-level step.
                recordTree = to_copy.recordTree.DepthFirstTraverse(record => CopyOperation(record));
                currentNode = recordTree;
            }

            /// <summary>
            /// Picks the copy constructor matching the runtime type. Each copies Name, Status, Type
            /// and a new Values dictionary, and BaseOperation also takes over the Do and Undo
            /// delegates. Any other Operation subclass maps to null.
            /// </summary>
            private static Operation CopyOperation(Operation operation)
            {
                switch (operation)
                {
                    case MotherOperation mother:
                        return new MotherOperation(mother);
                    case StandardOperation standard:
                        return new StandardOperation(standard);
                    case BaseOperation baseOperation:
                        return new BaseOperation(baseOperation);
                    default:
                        return null;
                }
            }

            #region public methods to use the recorder externally
            /// <summary>
            /// Attaches the new base operation as a child of currentNode without moving
            /// currentNode, so base operations stay leaves and the following calls attach beside
            /// them. The caller then records its inputs on the returned operation and calls Do.
            /// When no operation is open the base operation is a top-level step on its own.
            /// </summary>
            internal void FlagBaseOperation(string name,
                Action<Model, BaseOperation> do_method, Action<Model, BaseOperation> undo_method, out BaseOperation operation)
            {
                operation = new BaseOperation(name, do_method, undo_method);
                DiscardRedoableSteps();
                currentNode.AddChild(operation);
            }

            /// <summary>
            /// A new step at the top level drops the undone steps, so redo cannot replay them over it.
            /// </summary>
            private void DiscardRedoableSteps()
            {
                // Inside an open operation the discard already ran when the outermost
                // FlagOperationStart was called, so nested calls leave the tree alone.
                if (currentOperationLevel != 0) return;
                foreach (TreeNode<Operation> step in recordTree.GetChildren())
                    if (step.Data.IsRedoable()) step.DepthFirstTraverse(operation => { operation.Status = OperationStatus.InactiveDiscarded; });
            }

            /// <summary>
            /// Opens a StandardOperation under currentNode and makes it current, so every operation
            /// until the matching FlagOperationEnd nests inside it. Arguments are stored as strings
            /// under the keys arg0, arg1 and so on; each argument must be non-null because ToString
            /// is called on it.
            /// </summary>
            public void FlagOperationStart(string method_name = "anonymous operation", params object[] args)
            {
                Dictionary<string, string> args_dict = new Dictionary<string, string>();
                for (int i = 0; i < args.Length; i++)
                    args_dict.Add(("arg" + i), args[i].ToString());

                DiscardRedoableSteps();
                currentNode = currentNode.AddChild(new StandardOperation(method_name, args_dict));

                currentOperationLevel++;
            }
            /// <summary>
            /// Closes the innermost open operation by moving currentNode back to its parent. Each
            /// FlagOperationStart needs exactly one FlagOperationEnd; the check on currentNode
            /// throws when no operation is open.
            /// </summary>
            public void FlagOperationEnd()
            {
                if (currentNode.IsOrphan())
                    throw new InvalidOperationException(
                        "There is no running operation to stop, the stopRecordingOperation() method is called more often than the StartRecordingOperation");

                currentNode = currentNode.GetParent();
                currentOperationLevel--;
            }
            #endregion            

            #region undo and redo
            // use negative steps for undo, positive for redo
            internal void UndoRedo(Model target, int steps)
            {
                //generate two lists, one of indices steps with active forms and one with inactiveRedoable forms
                ExtractUndoableAndRedoableStepsIndices(out List<int> undoableSteps, out List<int> redoableSteps);

                //restrict the number of steps to do to the possible values
                int numberOfStepsToDo =
                    Math.Max(-undoableSteps.Count, Math.Min(steps, redoableSteps.Count));

                //if your do not need to move, to nothing
                if (numberOfStepsToDo == 0) return;

                //if you have to go back, do it in reverse order and undo steps
                if (numberOfStepsToDo < 0)
                {
                    // The clamp above keeps the request within reach: with 3 undoable and 2
                    // redoable steps, a request of -5 becomes Max(-3, Min(-5, 2)) = -3, and a
                    // request of 4 becomes Max(-3, Min(4, 2)) = 2.
                    undoableSteps.Reverse();
                    // Reversing undoableSteps puts the latest active step first. With indices 0,
                    // 1, 2 and a request of -2, the loop undoes step 2 and then step 1.
                    for (int i = 0; i < Math.Abs(numberOfStepsToDo); i++)
                    {
                        //undoableSteps[i] is the index of the step in the record tree
                        //recordTree.GetChild(undoableSteps[i]) is the step in the record tree
                        TreeNode<Operation> step = recordTree.GetChild(undoableSteps[i]);
                        UndoStep(target, step);
                    }
                }
                else
                {
                    //otherwise do it in the right way and redo steps
                    for (int i = 0; i < Math.Abs(numberOfStepsToDo); i++)
                    {
                        //redoableSteps[i] is the index of the step in the record tree
                        //recordTree.GetChild(redoableSteps[i]) is the step in the record tree
                        TreeNode<Operation> step = recordTree.GetChild(redoableSteps[i]);
                        // Redoable indices are walked in tree order, so the step undone last comes
                        // back first and steps return in the order they were first made. After
                        // undoing steps 2 and 1, a redo of 1 restores step 1 before step 2.
                        RedoStep(target, step);
                    }
                }

            }

            /// <summary>
            /// Sorts top-level steps by status: Active ones can be undone, InactiveRedoable ones
            /// can be redone, and InactiveDiscarded ones are in neither list. Because a new
            /// top-level step discards all redoable ones, redoable indices always follow the active
            /// ones.
            /// </summary>
            private void ExtractUndoableAndRedoableStepsIndices(out List<int> undoableSteps, out List<int> redoableSteps)
            {
                undoableSteps = new List<int>();
                redoableSteps = new List<int>();

                for (int i = 0; i < recordTree.GetChildrenCount(); i++)
                {
                    TreeNode<Operation> step = recordTree.GetChild(i);

                    if (step.Data.IsActive()) undoableSteps.Add(i);
                    else if (step.Data.IsRedoable()) redoableSteps.Add(i);
                }
            }

            /// <summary>
            /// Runs the Undo delegate of every base operation found anywhere below the step, then
            /// marks the whole subtree InactiveRedoable. A step that isn't Active is left
            /// untouched.
            /// </summary>
            private void UndoStep(Model target, TreeNode<Operation> step)
            {
                //only step which are active can be undone
                if (!step.Data.IsActive()) return;

                //get all the base operations of the step in a depth first manner
                List<Operation> all_base_operations_in_step = step.DepthFirstSelection(record => record.IsBase());

                //invert the order of the list of all operations in the step to then undo them in negative order
                all_base_operations_in_step.Reverse();
                // Last-first order matters because later base operations use what earlier ones
                // made: in the six-argument Core_CreateEdge step, the association change must be
                // undone before the edge it names is removed.
                foreach (BaseOperation op in all_base_operations_in_step)
                    op.Undo(target);

                //change the status of all of the step only after having treated them all
                step.DepthFirstTraverse(operation => { operation.Status = OperationStatus.InactiveRedoable; });
            }

            private void RedoStep(Model target, TreeNode<Operation> step)
            {
                //only step that are inactive and redoable can be redone
                if (!step.Data.IsRedoable()) return;

                //get all the base operations of the step in a depth first manner
                List<BaseOperation> all_base_operations_in_step = step.DepthFirstSelection(record => record.IsBase()).Cast<BaseOperation>().ToList();

                // Running the base operations in tree order repeats the sequence of the first run,
                // so each create takes the same id from nextElementId as it did then.
                foreach (BaseOperation op in all_base_operations_in_step)
                    op.Do(target);

                //change the status of all of the step only after having treated them all
                step.DepthFirstTraverse(operation => { operation.Status = OperationStatus.Active; });
            }

            #endregion

            #region printing
            //PrintAllOperations(int until_level), implements DFS, until_level controls the levels which are printed
            public List<string> PrintAllOperations(int until_level)
            {
                // until_level limits the printed depth. PrintSteps passes 1 for top-level steps
                // only, and the overload without arguments passes the tree height so that every
                // level is printed.
                return recordTree.PrintTreeAsList(record => record.ToString(), until_level);
            }

            //PrintSteps gives the highest level op of the tree
            public List<string> PrintSteps()
            {
                return PrintAllOperations(1);
            }

            public List<string> PrintAllOperations()
            {
                return PrintAllOperations(recordTree.Height());
            }

            /// <summary>
            /// Returns a string tree with the same shape as the record, each node holding its
            /// operation's ToString text.
            /// </summary>
            public TreeNode<string> PrintTree()
            {
                return recordTree.DepthFirstTraverse(record => record.ToString());
            }

            public List<string> PrintActiveSteps()
            {
                return PrintUndoableSteps();
            }
            /// <summary>
            /// Lists the ToString text of the top-level steps that are Active, in record order;
            /// operations nested inside a step are not listed separately.
            /// </summary>
            public List<string> PrintUndoableSteps()
            {
                List<string> active_steps = new List<string>();
                foreach (Operation op in recordTree.GetChildrenData())
                {
                    if (op.IsActive())
                        active_steps.Add(op.ToString());
                }
                return active_steps;
            }

            /// <summary>
            /// Lists the top-level steps with status InactiveRedoable; discarded steps appear
            /// neither here nor in the undoable list.
            /// </summary>
            public List<string> PrintRedoableSteps()
            {
                List<string> active_steps = new List<string>();
                foreach (Operation op in recordTree.GetChildrenData())
                {
                    if (op.IsRedoable())
                        active_steps.Add(op.ToString());
                }
                return active_steps;
            }

            /// <summary>
            /// Searches every level of the tree, not only top-level steps. The Cast expects every
            /// operation whose Type is Base to be a BaseOperation object, as FlagBaseOperation and
            /// CopyOperation create them.
            /// </summary>
            public List<string> PrintAllActiveBaseOperations()
            {
                //cast the operation inside the Collection<Operation> to the derived class BaseOperation
                List<BaseOperation> all_active_base_operations =
                    recordTree.DepthFirstSelection(record => record.IsBase() && record.IsActive()).Cast<BaseOperation>().ToList();

                //for each record, who is castable to a BaseOperation, print the ToString method of it
                return all_active_base_operations.Select(record => record.ToString()).ToList();

            }

            /// <summary>
            /// Rebuilds the grouping of the form diagram from active top-level steps. Each step
            /// named with CreateRealNumericNode adds a node and, if forces were collected since the
            /// previous node, closes that group of forces and edges. Example: active steps node,
            /// force, force, node, force give nodes [n1, n2] and forces [[f1, f2], [f3]]. Steps are
            /// matched by name substring and ids are read from recorded keys, so those names and
            /// keys must stay in step with the create methods.
            /// </summary>
            public Tuple<List<RealNumericNode>, List<List<Force>>, List<List<Edge>>> GetFormDiagramObjects(Model model)
            {
                List<RealNumericNode> nodes = new List<RealNumericNode>();
                List<List<Force>> forces = new List<List<Force>>();
                List<List<Edge>> edges = new List<List<Edge>>();

                List<Force> currentForces = new List<Force>();
                List<Edge> currentEdges = new List<Edge>();

                foreach (TreeNode<Operation> step in recordTree.GetChildren())
                {
                    Operation op = step.Data;
                    if ( op.IsActive() )
                    {
                        // The substring CreateRealNumericNode is not part of
                        // Core_CreateVirtualNumericNode or Core_RemoveRealNumericNode, so only
                        // real node creations match here.
                        if ( op.Name.Contains("CreateRealNumericNode") )
                        {
                            // node_id is recorded by CreateRealNumericNode_Do. It is resolved in
                            // the model passed in, which must hold an element with that id.
                            nodes.Add(model.GetRealNumericNode((int)op.Values["node_id"].Item1));

                            // A group closes only when it holds forces, so edges gathered while no
                            // forces are pending stay in the current group and go out with the
                            // next forces.
                            if (currentForces.Count > 0)
                            {
                                forces.Add(currentForces);
                                edges.Add(currentEdges);

                                currentForces = new List<Force>();
                                currentEdges = new List<Edge>();
                            }
                        } 
                        else if ( op.Name.Contains("Core_CreateForce") )
                        {   
                            // A force id that no longer resolves yields null and is skipped.
                            Force f = model.GetForce((int)op.Values["force_id"].Item1);
                            if (f != null) currentForces.Add(f);
                        } 
                        else if (op.Name.Contains("Core_CreateEdge"))

                        {
                            // The edge id is recorded by the base operation, which a standard
                            // Core_CreateEdge step holds within.
                            Operation created = step.DepthFirstSelection(record => record.IsBase() && record.Name == "Core_CreateEdge")[0];
                            currentEdges.Add(model.GetEdge((int)created.Values["edge_id"].Item1));
                        }
                    }
                }

                // The trailing group is appended without a check, so the forces and edges lists
                // always hold at least one entry, which may be empty.
                forces.Add(currentForces);
                edges.Add(currentEdges);

                return new Tuple<List<RealNumericNode>, List<List<Force>>, List<List<Edge>>>(nodes, forces, edges);
            }
            #endregion printing
        }

        /// <summary>
        /// Common record for every kind of operation. Name and Values describe the call, Status
        /// drives undo and redo, and Type tells the root, standard groups and base leaves apart.
        /// </summary>
        internal abstract class Operation
        {
            internal string Name;
            internal OperationStatus Status;
            internal OperationType Type;

            /// <summary>
            /// Maps a key to the value and its kind. Only Input entries appear in ToString; Private
            /// entries hold what Do and Undo need, such as created ids and flags.
            /// </summary>
            internal Dictionary<string, Tuple<object, OperationValueType>> Values = new Dictionary<string, Tuple<object, OperationValueType>>();

            protected Operation(OperationType type, string name = "undefined")
            {
                Name = name;
                Status = OperationStatus.Active;
                Type = type;
            }
            /// <summary>
            /// The Values dictionary is new, but its entries point to the same objects as the
            /// source's, so a mutable value such as a recorded id list is shared by both
            /// operations.
            /// </summary>
            internal Operation(Operation to_copy)
            {
                Values = new Dictionary<string, Tuple<object, OperationValueType>>(to_copy.Values);
                Name = to_copy.Name;
                Status = to_copy.Status;
                Type = to_copy.Type;
            }

            /// <summary>
            /// Inserts or overwrites: writing a key again replaces both value and kind, as
            /// Core_CreateEdge_Do does when it records edge_id a second time.
            /// </summary>
            protected virtual void RecordValue(string key, object value, OperationValueType valueType  = OperationValueType.Private)
            {
                if (!Values.Keys.Contains(key)) 
                    Values.Add(key, Tuple.Create(value, valueType));
                else Values[key] = Tuple.Create(value, valueType);
            }

            /// <summary>
            /// A missing key yields default(T), for example 0 for an int id or false for a flag,
            /// with no error. A stored value of another type throws InvalidCastException on the
            /// cast.
            /// </summary>
            protected T GetValue<T>(string key)
            {
                bool found = Values.TryGetValue(key, out Tuple<object, OperationValueType> value);
                if (found) return (T)value.Item1;
                else return default;
            }

            /// <summary>
            /// The key must exist: when TryGetValue fails, value stays null and reading Item2
            /// throws.
            /// </summary>
            protected OperationValueType GetValueType<T>(string key)
            {
                Values.TryGetValue(key, out Tuple<object, OperationValueType> value);
                return value.Item2;
            }

            internal bool IsActive() => Status == OperationStatus.Active;
            internal bool IsRedoable() => Status == OperationStatus.InactiveRedoable;
            internal bool IsDiscarded() => Status == OperationStatus.InactiveDiscarded;
            internal bool IsBase() => Type == OperationType.Base;
            internal bool IsStandard() => Type == OperationType.Standard;

            /// <summary>
            /// Formats as Name(key value,...) Status Type operation, using Input entries only.
            /// Example: a Core_CreateBar with Input form_a_id 3 and form_b_id 5 and Private bar_id
            /// 7 prints Core_CreateBar(form_a_id 3,form_b_id 5) Active Base operation.
            /// </summary>
            public override string ToString()
            {
                string str = Name + "(";
                bool popComma = false;
                foreach (var pair in Values)
                {
                    if (pair.Value.Item2 == OperationValueType.Input)
                    {
                        str += pair.Key.ToString() + " " + pair.Value.Item1.ToString() + ",";
                        popComma = true;
                    }
                }
                // Drops the trailing comma left after the last Input entry; with no Input entries
                // the text reads Name().
                if (popComma) str = str.Remove(str.Length - 1);
                return str + ") " + Status.ToString() + " " + Type.ToString() + " operation";
            }
        }

        /// <summary>
        /// Used as the root of the record tree; it has no delegates, so undo and redo act only on
        /// the operations below it.
        /// </summary>
        internal class MotherOperation : Operation
        {
            internal MotherOperation(string name) : base(OperationType.Mother, name) { }
            internal MotherOperation(Operation toCopy) : base(toCopy)
            {

            }
        }

        internal class StandardOperation : Operation
        {
            internal StandardOperation(string name) : base(OperationType.Standard, name) { }
            /// <summary>
            /// Each argument is stored with the default Private kind, so the arg0, arg1 entries
            /// from FlagOperationStart never appear in ToString, and a standard step prints as, for
            /// example, ChangeName() Active Standard operation.
            /// </summary>
            internal StandardOperation(string name, Dictionary<string, string> args) : base(OperationType.Standard, name)
            {
                foreach (var item in args)
                    base.RecordValue(item.Key, item.Value);
            }

            internal StandardOperation(Operation toCopy) : base(toCopy) 
            {               
            }
            internal void RecordValue(string key, string value, OperationValueType type = OperationValueType.Private)
            {
                base.RecordValue(key, value, type);
            }
            /// <summary>
            /// Returns ? for a missing key instead of a default value; a stored value that is not a
            /// string throws on the cast.
            /// </summary>
            internal string GetValue(string key)
            {
                bool found = Values.TryGetValue(key, out Tuple<object, OperationValueType> value);
                if (found) return (string)value.Item1;
                else return "?";
            }
        }

        /// <summary>
        /// Leaf operation holding the Do and Undo delegates of one Core_ change. The Do and Undo
        /// methods in this class reach the model only through their Model argument, so a copied
        /// recorder can run them against the copied model.
        /// </summary>
        internal class BaseOperation : Operation
        {
            private Action<Model, BaseOperation> Do_Method;
            private Action<Model, BaseOperation> Undo_Method;

            internal BaseOperation(string name, 
                Action<Model, BaseOperation> do_method, Action<Model, BaseOperation> undo_method) :
                base(OperationType.Base, name)
            {
                Do_Method = do_method;
                Undo_Method = undo_method;
            }

            /// <summary>
            /// The delegates are copied only when toCopy is exactly a BaseOperation; copied from
            /// any other operation, they stay null.
            /// </summary>
            internal BaseOperation(Operation toCopy) : base(toCopy) 
            {
                if (toCopy.GetType() == typeof(BaseOperation))
                {
                    BaseOperation baseOperation = (BaseOperation) toCopy;
                    Do_Method = baseOperation.Do_Method;
                    Undo_Method = baseOperation.Undo_Method;
                }                     
            }

            internal void RecordValue(string key, object value, OperationValueType valuetype = OperationValueType.Private)
            {
                base.RecordValue(key, value, valuetype);
            }

            /// <summary>
            /// RecordInputValue marks a value that ToString shows; RecordValue defaults to Private,
            /// and RecordOutputValue uses Output, which ToString leaves out.
            /// </summary>
            internal void RecordInputValue(string key, object value)
            {
                base.RecordValue(key, value, OperationValueType.Input);
            }

            internal void RecordOutputValue(string key, object value)
            {
                base.RecordValue(key, value, OperationValueType.Output);
            }

            internal T GetValue<T>(string key)
            {
                return base.GetValue<T>(key);
            }

            /// <summary>
            /// Do runs on the first call, right after the Core_ method flags the operation, and
            /// again on each redo. Do methods therefore compute outputs such as new ids afresh and
            /// record them again.
            /// </summary>
            internal void Do(Model model)
            {
                Do_Method(model, this);
            }

            internal void Undo(Model model)
            {
                Undo_Method(model, this);
            }
        }

        /// <summary>
        /// A step starts Active. An undo makes it InactiveRedoable and a redo makes it Active
        /// again. A new top-level step turns every InactiveRedoable step into InactiveDiscarded, a
        /// status that no method here changes back.
        /// </summary>
        internal enum OperationStatus : byte
        {
            Active = 0,
            InactiveRedoable = 1,
            InactiveDiscarded = 2
        }
        /// <summary>
        /// Mother is the root, Standard groups the nested calls opened by FlagOperationStart, and
        /// Base is a leaf with Do and Undo.
        /// </summary>
        internal enum OperationType : byte
        {
            Mother = 0,
            Base = 1,
            Standard = 2
        }
        /// <summary>
        /// Input values appear in ToString. Private values hold bookkeeping such as created ids and
        /// adjacency flags, and Output has its own recording method.
        /// </summary>
        internal enum OperationValueType : byte
        {
            Private = 0,
            Input = 1,
            Output = 2
        }


        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of a bare Model.
        /// </summary>
        public Model()
        {
            Id = nextId;
            nextId++;

            numericNodes = new Storage<NumericNode>();
            alphabeticNodes = new Storage<AlphabeticNode>();
            bars = new Storage<Bar>();
            forces = new Storage<Force>();
            edges = new Storage<Edge>();

            // The recorder must exist before the first Core_ call, since every Core_ method flags
            // an operation on it. The node at infinity created next takes id 0 from the fresh
            // counter and the infinity name, and its creation becomes the first top-level step, so
            // a new model is never IsEmpty.
            Recorder = new ModelRecorder();

            //upon creation, add the node at infinity which has the index 0            
            Core_CreateVirtualNumericNode();
        }

        #region copyconstructor
        /// <summary>
        /// Initializes a copy of a model, creating a separate id
        /// </summary>
        /// <param name="model_to_copy"></param>
        public Model(Model model_to_copy)
        {
            Id = nextId;
            nextId++;

            numericNodes = new Storage<NumericNode>();
            alphabeticNodes = new Storage<AlphabeticNode>();
            bars = new Storage<Bar>();
            forces = new Storage<Force>();
            edges = new Storage<Edge>();

            // The copy continues the source's id counter, so elements created later in either
            // model get ids that don't clash with the cloned ones, which keep their source ids.
            nextElementId = model_to_copy.nextElementId;

            // The copied record refers to elements only by id, and the clones keep those ids, so
            // its base operations can act on the copy.
            Recorder = new ModelRecorder(model_to_copy.Recorder);

            #region copying of elements            
            // Elements are cloned in dependency order. Numeric and alphabetic nodes come first,
            // then forces and bars, which look up their cloned nodes by id, then edges, which look
            // up cloned nodes, forces and bars. Links between elements are left to
            // UpdateCircularReferences.
            foreach (NumericNode n_orig in model_to_copy.numericNodes)
            {
                switch (n_orig)
                {
                    // Only virtual and real numeric nodes are cloned; a null entry throws, and any
                    // other subtype falls through the switch and is skipped.
                    case VirtualNumericNode vn_orig:
                        VirtualNumericNode vn_clone = new VirtualNumericNode(vn_orig.Id, vn_orig.graphCoord);
                        vn_clone.Name = vn_orig.Name;
                        numericNodes.Add(vn_clone);
                        break;
                    case RealNumericNode rn_orig:
                        RealNumericNode rn_clone = new RealNumericNode(rn_orig.Id, rn_orig.Coord, rn_orig.graphCoord);
                        rn_clone.Name = rn_orig.Name;
                        numericNodes.Add(rn_clone);
                        break;
                    case null:
                        throw new ArgumentNullException("n_orig");
                }
            }

            foreach (AlphabeticNode n_orig in model_to_copy.alphabeticNodes)
            {
                AlphabeticNode an_clone = new AlphabeticNode(n_orig.Id, n_orig.Coord, n_orig.graphCoord);
                an_clone.Name = n_orig.Name;
                alphabeticNodes.Add(an_clone);
            }

            forces = new Storage<Force>();
            foreach (Force f in model_to_copy.forces)
            {
                // The anchor comes from the cloned numericNodes by the source anchor's id, so the
                // clone points at the copied node and not at the source one.
                Force f_clone = new Force(f.Id, (RealNumericNode)numericNodes[f.Anchor.Id], f.IsPushing);
                f_clone.Name = f.Name;
                forces.Add(f_clone);
            }

            foreach (Bar b in model_to_copy.bars)
            {
                Bar b_clone = new Bar(b.Id, (RealNumericNode)numericNodes[b.Form_a.Id], (RealNumericNode)numericNodes[b.Form_b.Id]);
                b_clone.isInCompression = b.IsInCompression;
                b_clone.Name = b.Name;
                bars.Add(b_clone);
            }

            foreach (Edge e in model_to_copy.edges)
            {
                // Endpoints and force nodes are resolved by id in the copied storages. The form
                // element is resolved in the switch below, and an edge with neither a force nor a
                // bar keeps it unset.
                Edge e_clone = new Edge(e.Id, e.EdgeType, numericNodes[e.Topo_a.Id], numericNodes[e.Topo_b.Id], alphabeticNodes[e.Force_a.Id], alphabeticNodes[e.Force_b.Id]);
                e_clone.TopoEdgeSide = e.TopoEdgeSide;
                e_clone.Name = e.Name;
                switch (e.AssociatedFormElement)
                {
                    case Force f:
                        e_clone.AssociatedFormElement = forces[e.AssociatedFormElement.Id];
                        break;
                    case Bar b:
                        e_clone.AssociatedFormElement = bars[e.AssociatedFormElement.Id];
                        break;
                }
                edges.Add(e_clone);
            }
            // Runs only after every storage is filled, because it rebuilds links from all edges,
            // bars and forces.
            UpdateCircularReferences();
            #endregion copying of elements
        }

        /// <summary>
        /// Update the circular references of the copied model
        /// </summary>
        private void UpdateCircularReferences()
        {
            // Clears the link lists of every copied element and rebuilds them. Each edge makes its
            // two topological nodes and its two force nodes adjacent, adds itself to all four
            // incident lists and joins its form element's edge list. Bars then link their end
            // nodes, forces join their anchors, and the dual polygons are sorted last.
            foreach (NumericNode v in numericNodes)
            {
                v.adjacentNodes.Clear();
                v.incidentEdges.Clear();
                switch (v)
                {
                    case RealNumericNode rv:
                        rv.connectedForces.Clear();
                        rv.connectedBars.Clear();
                        break;
                }
            }

            foreach (AlphabeticNode f in alphabeticNodes)
            {
                f.adjacentNodes.Clear();
                f.incidentEdges.Clear();
            }

            foreach (Bar b in bars)
            {
                b.edges.Clear();
            }

            foreach (Force f in forces)
            {
                f.edges.Clear();
            }

            foreach (Edge e in edges)
            {
                e.Topo_a.adjacentNodes.Add(e.Topo_b);
                e.Topo_b.adjacentNodes.Add(e.Topo_a);
                e.Force_a.adjacentNodes.Add(e.Force_b);
                e.Force_b.adjacentNodes.Add(e.Force_a);

                e.Topo_a.incidentEdges.Add(e);
                e.Topo_b.incidentEdges.Add(e);
                e.Force_a.incidentEdges.Add(e);
                e.Force_b.incidentEdges.Add(e);

                if (e.AssociatedFormElement != null) e.AssociatedFormElement.edges.Add(e);

            }

            // Bars link their two form nodes to each other and to the bar itself; forces add
            // themselves to their anchor's connectedForces.
            foreach (Bar b in bars)
            {
                b.Form_a.connectedNodes.Add(b.Form_b);
                b.Form_b.connectedNodes.Add(b.Form_a);
                b.Form_a.connectedBars.Add(b);
                b.Form_b.connectedBars.Add(b);
            }

            foreach (Force f in forces)
            {
                f.Anchor.connectedForces.Add(f);
            }

            // sort incident edges for dual polygons
            foreach (AlphabeticNode fnode in alphabeticNodes)
            {
                // Alphabetic nodes are sorted with WorkWith(NumericNode) and numeric nodes with
                // WorkWith(AlphabeticNode), the same pairing Core_CreateEdge_Do uses.
                Edge.WorkWith(typeof(NumericNode));
                fnode.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(fnode.incidentEdges);
            }
            foreach (NumericNode vnode in numericNodes)
            {
                Edge.WorkWith(typeof(AlphabeticNode));
                vnode.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(vnode.incidentEdges);
            }
        }

        #endregion copyconstructor
        #endregion constructors

        #region recorder methods
        /// <summary>
        /// Invokes a undo or redo in the Recorder, cannot go further in one direction if no more undo or redo are possible.
        /// </summary>
        /// <param name="steps"></param>
        internal void UndoRedo(int steps)
        {
            // Passes this model as the target, so the recorded delegates act on this instance;
            // negative steps undo and positive steps redo, clamped to what is possible.
            Recorder.UndoRedo(this, steps);
        }        
        #endregion recorder methods

        #region search methods
        /// <summary>
        /// Determines whether a given element belongs to a model
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool Contains(int id)
        {
            // Checks the five storages in turn and returns true on the first one that holds the
            // id.
            return numericNodes.Contains(id) || alphabeticNodes.Contains(id) || bars.Contains(id) || forces.Contains(id) || edges.Contains(id);
        }
        public bool Contains(Element element)
        {
            return Contains(element.Id);
        }
        /// <summary>
        /// A constructed model holds the node at infinity in numericNodes, so this is false unless
        /// that node has been removed.
        /// </summary>
        public bool IsEmpty()
        {
            return numericNodes.Count == 0 && alphabeticNodes.Count == 0 && bars.Count == 0 && forces.Count == 0
                && edges.Count == 0;
        }
        public bool IsWellDefined()
        {
            return true;
        }

        /// <summary>
        /// Searches numeric nodes, alphabetic nodes, edges, bars and forces in that order and
        /// returns the first match, or null when no storage holds the id.
        /// </summary>
        public Element this[int id]
        {
            get
            {
                if (numericNodes.Contains(id)) return numericNodes[id];
                else if (alphabeticNodes.Contains(id)) return alphabeticNodes[id];
                else if (edges.Contains(id)) return edges[id];
                else if (bars.Contains(id)) return bars[id];
                else if (forces.Contains(id)) return forces[id];
                else return null;
            }
        }
        public Element Get(int id)
        {
            return this[id];
        }
        public Node GetNode(int id)
        {
            if (numericNodes.Contains(id)) return numericNodes[id];
            else if (alphabeticNodes.Contains(id)) return alphabeticNodes[id];
            else return null;
        }
        public NumericNode GetNumericNode(int id)
        {
            return numericNodes[id];
        }
        public VirtualNumericNode GetVirtualNumericNode(int id)
        {
            // The as cast yields null when the id names a real numeric node instead of a virtual
            // one; GetRealNumericNode works the same way for the other kind.
            return numericNodes[id] as VirtualNumericNode;
        }
        public RealNumericNode GetRealNumericNode(int id)
        {
            return numericNodes[id] as RealNumericNode;
        }
        public AlphabeticNode GetAlphabeticNode(int id)
        {
            return alphabeticNodes[id];
        }
        public Edge GetEdge(int id)
        {
            return edges[id];
        }
        public Bar GetBar(int id)
        {
            return bars[id];
        }
        public Force GetForce(int id)
        {
            return forces[id];
        }
        public FormElement GetFormElement(int id)
        {
            // Tries bars first and falls back to forces when the bar lookup gives null.
            return (FormElement)bars[id] ?? forces[id];
        }
        public Storage<Element> Get(IEnumerable<int> ids)
        {
            // Looks up each id in order and collects the results into a new storage; the typed
            // variants below do the same with their own getter.
            return ids.Select(id => Get(id)).ToStorage<Element>();
        }
        public Storage<Node> GetNodes(IEnumerable<int> ids)
        {
            return ids.Select(id => GetNode(id)).ToStorage<Node>();
        }
        public Storage<NumericNode> GetNumericNodes(IEnumerable<int> ids)
        {
            return ids.Select(id => GetNumericNode(id)).ToStorage();
        }
        public Storage<VirtualNumericNode> GetVirtualNumericNodes(IEnumerable<int> ids)
        {
            return ids.Select(id => GetVirtualNumericNode(id)).ToStorage();
        }
        public Storage<RealNumericNode> GetRealNumericNodes(IEnumerable<int> ids)
        {
            return ids.Select(id => GetRealNumericNode(id)).ToStorage();
        }
        public Storage<AlphabeticNode> GetAlphabeticNodes(IEnumerable<int> ids)
        {
            return ids.Select(id => GetAlphabeticNode(id)).ToStorage();
        }
        public Storage<Edge> GetEdges(IEnumerable<int> ids)
        {
            return ids.Select(id => GetEdge(id)).ToStorage();
        }
        public Storage<Bar> GetBars(IEnumerable<int> ids)
        {
            return ids.Select(id => GetBar(id)).ToStorage();
        }

        public Storage<Force> GetForces(IEnumerable<int> ids)
        {
            return ids.Select(id => GetForce(id)).ToStorage();
        }
        public Storage<FormElement> GetFormElements(IEnumerable<int> ids)
        {
            return ids.Select(id => GetFormElement(id)).ToStorage();
        }

        /// <summary>
        /// Names are not unique; for example, every edge between the same two force nodes in the
        /// same order gets the same default name. The lookup therefore gathers matches from all
        /// five storages into one storage.
        /// </summary>
        public Storage<Element> this[string name]
        {
            get
            {
                Storage<Element> inclusive_storage = new Storage<Element>();
                inclusive_storage.AddRange(numericNodes.GetByName(name).Convert<NumericNode, Element>());
                inclusive_storage.AddRange(alphabeticNodes.GetByName(name).Convert<AlphabeticNode, Element>());
                inclusive_storage.AddRange(edges.GetByName(name).Convert<Edge, Element>());
                inclusive_storage.AddRange(bars.GetByName(name).Convert<Bar, Element>());
                inclusive_storage.AddRange(forces.GetByName(name).Convert<Force, Element>());

                return inclusive_storage;
            }
        }

        public Storage<Element> Get(string name)
        {
            return this[name];
        }
        /// <summary>
        /// Collects numeric and then alphabetic matches; edges, bars and forces are not searched.
        /// </summary>
        public Storage<Node> GetNodes(string name)
        {
            Storage<Node> storage = new Storage<Node>();
            storage.AddRange(numericNodes.GetByName(name).Convert<NumericNode, Node>());
            storage.AddRange(alphabeticNodes.GetByName(name).Convert<AlphabeticNode, Node>());
            return storage;
        }
        public Storage<NumericNode> GetNumericNodes(string name)
        {
            return numericNodes.GetByName(name);
        }
        public Storage<AlphabeticNode> GetAlphabeticNodes(string name)
        {
            return alphabeticNodes.GetByName(name);
        }
        public Storage<Edge> GetEdges(string name)
        {
            return edges.GetByName(name);
        }
        public Storage<Bar> GetBars(string name)
        {
            return bars.GetByName(name);
        }
        public Storage<Force> GetForces(string name)
        {
            return forces.GetByName(name);
        }
        #endregion search methods

        #region access methods
        /// <summary>
        /// Id 0 is the node the constructor creates first, as a virtual node at infinity.
        /// </summary>
        public VirtualNumericNode NodeAtInfinity { get => (VirtualNumericNode)numericNodes[0]; }
        /// <summary>
        /// Returns an array of all Elements contained in the model
        /// </summary>
        public Node[] Nodes { get => CollectionRoutines.Concat<Node>(NodesInTopoDiagram, NodesInForceDiagram); }

        public NumericNode[] NodesInTopoDiagram { get => numericNodes.ToArray(); }
        public AlphabeticNode[] NodesInForceDiagram { get => alphabeticNodes.ToArray(); }
        /// <summary>
        /// Form diagram nodes are the real numeric nodes; NodesInTopoDiagramOnly gives the virtual
        /// ones, and NodesInTopoDiagram holds both.
        /// </summary>
        public RealNumericNode[] NodesInFormDiagram { get => numericNodes.OfType<RealNumericNode>().ToArray(); }
        public VirtualNumericNode[] NodesInTopoDiagramOnly { get => numericNodes.OfType<VirtualNumericNode>().ToArray(); }

        public Bar[] Bars { get => bars.ToArray(); }
        public Force[] Forces { get => forces.ToArray(); }
        public Edge[] Edges { get => edges.ToArray(); }

        /// <summary>
        /// One polygon per alphabetic node, made from that node's IncidentEdges in storage order,
        /// so polygon i belongs to the i-th alphabetic node. PolygonsInForceDiagram does the same
        /// for numeric nodes.
        /// </summary>
        public Edge[][] PolygonsInTopoDiagram
        {
            get
            {
                Edge[][] polygons = new Edge[alphabeticNodes.Count][];
                int i = 0;
                foreach (AlphabeticNode n in alphabeticNodes)
                {
                    polygons[i] = n.IncidentEdges;
                    i++;
                }
                    

                return polygons;
            }
        }

        public Edge[][] PolygonsInForceDiagram
        {
            get
            {
                Edge[][] polygons = new Edge[numericNodes.Count][];
                int i = 0;
                foreach (NumericNode n in numericNodes)
                {
                    polygons[i] = n.IncidentEdges;
                    i++;
                }

                return polygons;
            }
        }
        #endregion access methods

        /// <summary>
        /// A freshly built model prints Model {1 NumericNodes, 0 AlphabeticNodes, 0 Edges, 0
        /// Forces, 0 Bars}.
        /// </summary>
        public override string ToString()
        {
            string modelString = "Model {";
            modelString = modelString + numericNodes.Count.ToString() + " NumericNodes, ";
            modelString = modelString + alphabeticNodes.Count.ToString() + " AlphabeticNodes, ";
            modelString = modelString + edges.Count.ToString() + " Edges, ";
            modelString = modelString + forces.Count.ToString() + " Forces, ";
            modelString = modelString + bars.Count.ToString() + " Bars}";

            return modelString;
        }      

        #region Core
        /// <summary>
        /// A Virtual Node is used to represent an infinity node in the topological diagram
        /// </summary>
        /// <param name="topo"></param>
        protected VirtualNumericNode Core_CreateVirtualNumericNode(Coord2D topo = default)
        {
            // The Core_ pattern: flag the base operation, record its inputs, run Do, then read
            // back the id that Do recorded and fetch the element. topo is stored as given, so a
            // redo builds the node at the same graph coordinate.
            Recorder.FlagBaseOperation("Core_CreateVirtualNumericNode", Core_CreateVirtualNumericNode_Do, Core_CreateVirtualNumericNode_Undo, out BaseOperation operation);
            operation.RecordInputValue("topo", topo);
            operation.Do(this);
            return GetVirtualNumericNode(operation.GetValue<int>("node_id"));
        }
        private void Core_CreateVirtualNumericNode_Do(Model model, BaseOperation o)
        {
            // A redo runs this again and takes whatever nextElementId holds at that moment;
            // because undo goes in reverse order, that value is the original id.
            VirtualNumericNode n = new VirtualNumericNode(model.nextElementId, o.GetValue<Coord2D>("topo"));
            model.nextElementId++;

            // node_id is Private, so it isn't printed; the create method and the undo read it
            // back.
            o.RecordValue("node_id", n.Id, OperationValueType.Private);

            // Naming runs before the Add, so the count covers only existing nodes. The first
            // numeric node, id 0, gets the infinity symbol, and with that node alone stored the
            // next numeric node is named 1.
            n.Name = model.GetNextDefaultName(n);

            model.numericNodes.Add(n);
        }

        private void Core_CreateVirtualNumericNode_Undo(Model model, BaseOperation o)
        {
            // Removes by the recorded id and gives the id back to the counter. The counter returns
            // to its earlier value because the elements created after this one were undone first.
            model.numericNodes.Remove(o.GetValue<int>("node_id"));
            model.nextElementId--;
        }
        /// <summary>
        /// Records the id, name, graph coordinate and the ids of incident edges, adjacent nodes and
        /// dual polygon nodes as Input values before Do runs. A redo removes the node again, and an
        /// undo rebuilds it from this snapshot.
        /// </summary>
        protected void Core_RemoveVirtualNumericNode(VirtualNumericNode node)
        {
            ExceptionRoutines.CheckForNullArg(node);
            ExceptionRoutines.CheckForBelonging(this, node);

            Recorder.FlagBaseOperation("Core_RemoveVirtualNumericNode", Core_RemoveVirtualNumericNode_Do, Core_RemoveVirtualNumericNode_Undo, out BaseOperation operation);
            operation.RecordInputValue("node_id", node.Id);
            operation.RecordInputValue("node_name", node.Name);

            operation.RecordInputValue("graphCoord", node.graphCoord);

            operation.RecordInputValue("incidentEdges_Ids", node.incidentEdges.Ids());
            operation.RecordInputValue("adjacentNodes_Ids", node.adjacentNodes.Ids());
            operation.RecordInputValue("dualPolygon_nodes_Ids", node.dualPolygon_nodes.Ids());

            operation.Do(this);
        }

        private void Core_RemoveVirtualNumericNode_Do(Model model, BaseOperation o)
        {
            model.numericNodes.Remove(o.GetValue<int>("node_id"));
        }

        /// <summary>
        /// Builds a new node object with the recorded id and reconnects its own lists by looking up
        /// ids in the model. Code that needs the restored node should fetch it by id rather than
        /// keep an older reference, as the edge lookups in later Do methods do.
        /// </summary>
        private void Core_RemoveVirtualNumericNode_Undo(Model model, BaseOperation o)
        {
            VirtualNumericNode n = new VirtualNumericNode(o.GetValue<int>("node_id"), o.GetValue<Coord2D>("graphCoord") )
            {
                Name = o.GetValue<string>("node_name"),

                incidentEdges = model.GetEdges(o.GetValue<List<int>>("incidentEdges_Ids")),
                adjacentNodes = model.GetNodes(o.GetValue<List<int>>("adjacentNodes_Ids")),
                dualPolygon_nodes = model.GetNodes(o.GetValue<List<int>>("dualPolygon_nodes_Ids"))
            };

            model.numericNodes.Add(n);
        }

        

        /// <summary>
        /// Records a base operation named CreateRealNumericNode. GetFormDiagramObjects finds such
        /// steps by that name and reads their node_id, so both strings must stay in step.
        /// </summary>
        public RealNumericNode CreateRealNumericNode(Coord3D formCoord, Coord2D topoCoord = default)
        {
            Recorder.FlagBaseOperation("CreateRealNumericNode", CreateRealNumericNode_Do, CreateRealNumericNode_Undo, out BaseOperation operation);
            operation.RecordInputValue("formCoord", formCoord);
            operation.RecordInputValue("topoCoord", topoCoord);
            operation.Do(this);
            return GetRealNumericNode(operation.GetValue<int>("node_id"));
        }
        private void CreateRealNumericNode_Do(Model model, BaseOperation o)
        {
            // formCoord is stored as a Coord3D and converted to a Point3d for the node, while
            // topoCoord becomes its graph coordinate.
            RealNumericNode n = new RealNumericNode(model.nextElementId, o.GetValue<Coord3D>("formCoord").ToPoint3d(), o.GetValue<Coord2D>("topoCoord"));
            model.nextElementId++;

            o.RecordValue("node_id", n.Id, OperationValueType.Private);

            n.Name = model.GetNextDefaultName(n);

            model.numericNodes.Add(n);
        }

        private void CreateRealNumericNode_Undo(Model model, BaseOperation o)
        {
            // The node object is fetched by the recorded id and removed, then the counter steps
            // back for the next creation.
            model.numericNodes.Remove(model.GetNumericNode(
                o.GetValue<int>("node_id")));
            model.nextElementId--;
        }

        /// <summary>
        /// Besides the node data kept for virtual nodes, it snapshots the form coordinate,
        /// connected nodes, bars and forces, and the visibility domain, all of which the undo uses
        /// to rebuild the node.
        /// </summary>
        protected void Core_RemoveRealNumericNode(RealNumericNode node)
        {
            ExceptionRoutines.CheckForNullArg(node);
            ExceptionRoutines.CheckForBelonging(this, node);

            Recorder.FlagBaseOperation("Core_RemoveRealNumericNode", Core_RemoveRealNumericNode_Do, Core_RemoveRealNumericNode_Undo, out BaseOperation operation);
            operation.RecordInputValue("node_id", node.Id);
            operation.RecordInputValue("node_name", node.Name);

            operation.RecordInputValue("form_coord", node.Coord);
            operation.RecordInputValue("graphCoord", node.graphCoord);

            operation.RecordInputValue("incidentEdges_Ids", node.incidentEdges.Ids());
            operation.RecordInputValue("adjacentNodes_Ids", node.adjacentNodes.Ids());
            operation.RecordInputValue("dualPolygon_nodes_Ids", node.dualPolygon_nodes.Ids());

            operation.RecordInputValue("connectedNodes_Ids", node.connectedNodes.Ids());
            operation.RecordInputValue("connectedBars_Ids", node.connectedBars.Ids());
            operation.RecordInputValue("connectedForces_Ids", node.connectedForces.Ids());

            // The Domain object itself is stored, so the restored node gets that same object back.
            operation.RecordInputValue("VisibilityDomain", node.VisibilityDomain);

            operation.Do(this);
        }

        private void Core_RemoveRealNumericNode_Do(Model model, BaseOperation o)
        {
            model.numericNodes.Remove(o.GetValue<int>("node_id"));
        }

        /// <summary>
        /// form_coord was recorded from node.Coord and is read back as a Point3d, so the stored
        /// value must have that type or the cast throws.
        /// </summary>
        private void Core_RemoveRealNumericNode_Undo(Model model, BaseOperation o)
        {
            RealNumericNode n = new RealNumericNode(
                o.GetValue<int>("node_id"),
                o.GetValue<Rhino.Geometry.Point3d>("form_coord"),
                o.GetValue<Coord2D>("graphCoord"))
            {
                Name = o.GetValue<string>("node_name"),

                incidentEdges = model.GetEdges(o.GetValue<List<int>>("incidentEdges_Ids")),
                adjacentNodes = model.GetNodes(o.GetValue<List<int>>("adjacentNodes_Ids")),
                dualPolygon_nodes = model.GetNodes(o.GetValue<List<int>>("dualPolygon_nodes_Ids")),

                connectedNodes = model.GetRealNumericNodes(o.GetValue<List<int>>("connectedNodes_Ids")),
                connectedBars = model.GetBars(o.GetValue<List<int>>("connectedBars_Ids")),
                connectedForces = model.GetForces(o.GetValue<List<int>>("connectedForces_Ids")),
                VisibilityDomain = o.GetValue<Domain>("VisibilityDomain")
            };

            model.numericNodes.Add(n);
        }

        
        /// <summary>
        /// Stores the force diagram position as given; the node's name comes from
        /// GetNextDefaultName, which uses the alphabetic node count at creation.
        /// </summary>
        public AlphabeticNode CreateAlphabeticNode(Coord3D force_position)
        {
            Recorder.FlagBaseOperation("CreateAlphabeticNode", CreateAlphabeticNode_Do, CreateAlphabeticNode_Undo, out BaseOperation operation);
            operation.RecordInputValue("forceCoord", force_position);
            operation.Do(this);
            return GetAlphabeticNode(operation.GetValue<int>("node_id"));
        }
        private void CreateAlphabeticNode_Do(Model model, BaseOperation o)
        {
            AlphabeticNode n = new AlphabeticNode(model.nextElementId, o.GetValue<Coord3D>("forceCoord").ToPoint3d() );
            model.nextElementId++;

            o.RecordValue("node_id", n.Id, OperationValueType.Private);

            // Named before the Add, from the count of alphabetic nodes already stored.
            n.Name = model.GetNextDefaultName(n);

            model.alphabeticNodes.Add(n);
        }

        private void CreateAlphabeticNode_Undo(Model model, BaseOperation o)
        {
            model.alphabeticNodes.Remove(o.GetValue<int>("node_id"));
            model.nextElementId--;
        }

        /// <summary>
        /// Snapshots the id, name, force diagram coordinate, graph coordinate and link ids as
        /// Inputs, so the undo can rebuild the node with its lists.
        /// </summary>
        protected void Core_RemoveAlphabeticNode(AlphabeticNode node)
        {
            ExceptionRoutines.CheckForNullArg(node);
            ExceptionRoutines.CheckForBelonging(this, node);

            Recorder.FlagBaseOperation("Core_RemoveAlphabeticNode", Core_RemoveAlphabeticNode_Do, Core_RemoveAlphabeticNode_Undo, out BaseOperation operation);
            operation.RecordInputValue("node_id", node.Id);
            operation.RecordInputValue("node_name", node.Name);

            operation.RecordInputValue("force_coord", node.Coord);
            operation.RecordInputValue("graphCoord", node.graphCoord);

            operation.RecordInputValue("incidentEdges_Ids", node.incidentEdges.Ids());
            operation.RecordInputValue("adjacentNodes_Ids", node.adjacentNodes.Ids());
            operation.RecordInputValue("dualPolygon_nodes_Ids", node.dualPolygon_nodes.Ids());

            operation.Do(this);
        }

        private void Core_RemoveAlphabeticNode_Do(Model model, BaseOperation o)
        {
            model.alphabeticNodes.Remove(o.GetValue<int>("node_id"));
        }

        private void Core_RemoveAlphabeticNode_Undo(Model model, BaseOperation o)
        {
            AlphabeticNode n = new AlphabeticNode(
                o.GetValue<int>("node_id"),
                o.GetValue<Rhino.Geometry.Point3d>("force_coord"),
                o.GetValue<Coord2D>("graphCoord") )
            {
                Name = o.GetValue<string>("node_name"),

                incidentEdges = model.GetEdges(o.GetValue<List<int>>("incidentEdges_Ids")),
                adjacentNodes = model.GetNodes(o.GetValue<List<int>>("adjacentNodes_Ids")),
                dualPolygon_nodes = model.GetNodes(o.GetValue<List<int>>("dualPolygon_nodes_Ids"))
            };

            model.alphabeticNodes.Add(n);
        }
        /// <summary>
        /// Both nodes must be non-null and belong to this model. Only their ids are recorded, so Do
        /// and each redo look them up again by id.
        /// </summary>
        protected Bar Core_CreateBar(RealNumericNode form_a, RealNumericNode form_b)
        {
            ExceptionRoutines.CheckForNullArg(form_a, form_b);
            ExceptionRoutines.CheckForBelonging(this, form_a, form_b);

            Recorder.FlagBaseOperation("Core_CreateBar", Core_CreateBar_Do, Core_CreateBar_Undo, out BaseOperation operation);
            operation.RecordInputValue("form_a_id", form_a.Id);
            operation.RecordInputValue("form_b_id", form_b.Id);
            operation.Do(this);
            return GetBar(operation.GetValue<int>("bar_id"));          
        }

        private void Core_CreateBar_Do(Model model, BaseOperation o)
        {
            RealNumericNode na = model.GetRealNumericNode(o.GetValue<int>("form_a_id"));
            RealNumericNode nb = model.GetRealNumericNode(o.GetValue<int>("form_b_id"));


            Bar b = new Bar(model.nextElementId, na, nb);
            model.nextElementId++;

            o.RecordValue("bar_id", b.Id, OperationValueType.Private);

            b.Name = model.GetNextDefaultName(b);

            model.bars.Add(b);
            na.connectedBars.Add(b);
            nb.connectedBars.Add(b);

            // Records whether this bar made the link between its two nodes. Example: the first bar
            // between nodes 3 and 5 stores false and adds the link, and a second bar between them
            // stores true. Undoing the second bar leaves the link; undoing the first removes it.
            bool alreadyConnected = na.connectedNodes.Contains(nb);
            if (!alreadyConnected)
            {
                na.connectedNodes.Add(nb);
                nb.connectedNodes.Add(na);
            }

            o.RecordValue("areNodesAlreadyConnected", alreadyConnected, OperationValueType.Private);
        }     

        private void Core_CreateBar_Undo(Model model, BaseOperation o)
        {
            RealNumericNode na = model.GetRealNumericNode(o.GetValue<int>("form_a_id"));
            RealNumericNode nb = model.GetRealNumericNode(o.GetValue<int>("form_b_id"));

            // The nodes are unlinked only when this bar's Do created the link.
            if (o.GetValue<bool>("areNodesAlreadyConnected") == false)
            {
                na.connectedNodes.Remove(nb);
                nb.connectedNodes.Remove(na);
            }

            int id = o.GetValue<int>("bar_id");
            na.connectedBars.Remove(id);
            nb.connectedBars.Remove(id);

            // The bar leaves both nodes' bar lists by id before the storage entry goes, then the
            // counter steps back.
            model.bars.Remove(id);

            model.nextElementId--;
        }

        /// <summary>
        /// Records the id, name and end node ids. Do removes the storage entry, and the undo builds
        /// a bar from these values and adds it back.
        /// </summary>
        protected void Core_RemoveBar(Bar bar)
        {
            ExceptionRoutines.CheckForNullArg(bar);
            ExceptionRoutines.CheckForBelonging(this, bar);
            Recorder.FlagBaseOperation("Core_RemoveBar", Core_RemoveBar_Do, Core_RemoveBar_Undo, out BaseOperation operation);
            operation.RecordInputValue("bar_id", bar.Id);
            operation.RecordInputValue("bar_name", bar.Name);
            operation.RecordInputValue("form_a_id", bar.Form_a.Id);
            operation.RecordInputValue("form_b_id", bar.Form_b.Id);
            operation.Do(this);
        }
        private void Core_RemoveBar_Do(Model model, BaseOperation o)
        {
            model.bars.Remove(o.GetValue<int>("bar_id"));
        }

        private void Core_RemoveBar_Undo(Model model, BaseOperation o)
        {
            RealNumericNode na = model.GetRealNumericNode(o.GetValue<int>("form_a_id"));
            RealNumericNode nb = model.GetRealNumericNode(o.GetValue<int>("form_b_id"));

            Bar b = new Bar(
                o.GetValue<int>("bar_id"), 
                na, nb
                )
            {
                Name = o.GetValue<string>("bar_name"),
            };

            model.bars.Add(b);
        }

        /// <summary>
        /// isPushing is stored with the anchor id, and the new force registers itself in its
        /// anchor's connectedForces. GetFormDiagramObjects reads the step name Core_CreateForce and
        /// its force_id.
        /// </summary>
        protected Force Core_CreateForce(RealNumericNode anchor, bool isPushing = false)
        {
            ExceptionRoutines.CheckForNullArg(anchor);
            ExceptionRoutines.CheckForBelonging(this, anchor);

            Recorder.FlagBaseOperation("Core_CreateForce", Core_CreateForce_Do, Core_CreateForce_Undo, out BaseOperation operation);
            operation.RecordInputValue("anchor_id", anchor.Id);
            operation.RecordInputValue("isPushing", isPushing);
            operation.Do(this);
            return GetForce(operation.GetValue<int>("force_id"));
        }

        private void Core_CreateForce_Do(Model model, BaseOperation o)
        {
            RealNumericNode an = model.GetRealNumericNode(o.GetValue<int>("anchor_id"));

            Force f = new Force(model.nextElementId, an, o.GetValue<bool>("isPushing"));
            model.nextElementId++;

            o.RecordValue("force_id", f.Id, OperationValueType.Private);

            // Named before the Add: with two forces stored, the new one is F_2.
            f.Name = model.GetNextDefaultName(f);

            model.forces.Add(f);
            an.connectedForces.Add(f);
        }

        private void Core_CreateForce_Undo(Model model, BaseOperation o)
        {
            RealNumericNode an = model.GetRealNumericNode(o.GetValue<int>("anchor_id"));

            // Unregisters from the anchor first, then drops the storage entry by id and steps the
            // counter back.
            an.connectedForces.Remove(o.GetValue<int>("force_id"));
            model.forces.Remove(o.GetValue<int>("force_id"));
            model.nextElementId--;
        }

        /// <summary>
        /// Snapshots the id, name, anchor and direction. Do unregisters the force from its anchor
        /// and removes it, and the undo recreates it and registers it again.
        /// </summary>
        protected void Core_RemoveForce(Force force)
        {
            ExceptionRoutines.CheckForNullArg(force);
            ExceptionRoutines.CheckForBelonging(this, force);

            Recorder.FlagBaseOperation("Core_RemoveForce", Core_RemoveForce_Do, Core_RemoveForce_Undo, out BaseOperation operation);
            operation.RecordInputValue("force_id", force.Id);
            operation.RecordInputValue("force_name", force.Name);
            operation.RecordInputValue("anchor_id", force.Anchor.Id);
            operation.RecordInputValue("isPushing", force.IsPushing);
          
            operation.Do(this);
        }

        private void Core_RemoveForce_Do(Model model, BaseOperation o)
        {
            model.GetRealNumericNode(o.GetValue<int>("anchor_id")).connectedForces.Remove(o.GetValue<int>("force_id"));
            model.forces.Remove(o.GetValue<int>("force_id"));
        }

        private void Core_RemoveForce_Undo(Model model, BaseOperation o)
        {
            RealNumericNode an = model.GetRealNumericNode(o.GetValue<int>("anchor_id"));
            Force f = new Force(
               o.GetValue<int>("force_id"), an,
               o.GetValue<bool>("isPushing")
               ) 
            { 
                Name = o.GetValue<string>("force_name"),
            };

            model.forces.Add(f);
            an.connectedForces.Add(f);
        }

        /// <summary>
        /// All four nodes must be non-null and belong to this model. The edge joins two numeric
        /// nodes in the topological diagram and two alphabetic nodes in the force diagram, and Do
        /// updates both sides.
        /// </summary>
        protected Edge Core_CreateEdge(EdgeType type, NumericNode topo_a, NumericNode topo_b, AlphabeticNode force_a, AlphabeticNode force_b)
        {
            ExceptionRoutines.CheckForNullArg(topo_a, topo_b, force_a, force_b);
            ExceptionRoutines.CheckForBelonging(this, topo_a, topo_b, force_a, force_b);

            Recorder.FlagBaseOperation("Core_CreateEdge", Core_CreateEdge_Do, Core_CreateEdge_Undo, out BaseOperation operation);
            operation.RecordInputValue("type", type);
            operation.RecordInputValue("topo_a_id", topo_a.Id);
            operation.RecordInputValue("topo_b_id", topo_b.Id);
            operation.RecordInputValue("force_a_id", force_a.Id);
            operation.RecordInputValue("force_b_id", force_b.Id);
            operation.Do(this);
            return GetEdge(operation.GetValue<int>("edge_id"));
            
        }

        /// <summary>
        /// Looks up the four nodes by recorded id, so a redo works with whatever objects the model
        /// holds under those ids at that time.
        /// </summary>
        private void Core_CreateEdge_Do(Model model, BaseOperation o)
        {
            NumericNode topo_a = model.GetNumericNode(o.GetValue<int>("topo_a_id"));
            NumericNode topo_b = model.GetNumericNode(o.GetValue<int>("topo_b_id"));
            AlphabeticNode force_a = model.GetAlphabeticNode(o.GetValue<int>("force_a_id"));
            AlphabeticNode force_b = model.GetAlphabeticNode(o.GetValue<int>("force_b_id"));
                        
            // The edge takes its id from the shared counter; GetNextDefaultName then names it
            // Force_a-Force_b from its force nodes.
            Edge e = new Edge(model.nextElementId, o.GetValue<EdgeType>("type"), topo_a, topo_b, force_a, force_b);
            model.nextElementId++;

            o.RecordValue("edge_id", e.Id, OperationValueType.Private);

            e.Name = model.GetNextDefaultName(e);

            model.edges.Add(e);
            topo_a.incidentEdges.Add(e);
            topo_b.incidentEdges.Add(e);

            // Each SortCycle call comes after a WorkWith call with the node type of the other
            // diagram: AlphabeticNode here for the topological nodes, and NumericNode below for
            // the force nodes. SortDualPolygons and the copy code use the same pairing.
            Edge.WorkWith(typeof(AlphabeticNode));
            topo_a.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(topo_a.incidentEdges);
            topo_b.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(topo_b.incidentEdges);

            force_a.incidentEdges.Add(e);
            force_b.incidentEdges.Add(e);

            Edge.WorkWith(typeof(NumericNode));
            force_a.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(force_a.incidentEdges);
            force_b.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(force_b.incidentEdges);

            // alreadyAdjacent to prevent the additional / incorrect a adjacency in case of close polygon without a mapping to the numericNode (tetrahedrals)
            bool alreadyAdjacent = topo_a.adjacentNodes.Contains(topo_b);
            if (!alreadyAdjacent)
            {
                topo_a.adjacentNodes.Add(topo_b);
                topo_b.adjacentNodes.Add(topo_a);
            }
            o.RecordValue("wereTopoNodesAlreadyAdjacent", alreadyAdjacent, OperationValueType.Private);

            // Like the topological flag, this tells the undo whether to remove the force side
            // adjacency that Do may have added.
            bool forceNodesAlreadyAdjacent = force_a.adjacentNodes.Contains(force_b);
            if (!forceNodesAlreadyAdjacent)
            {
                force_a.adjacentNodes.Add(force_b);
                force_b.adjacentNodes.Add(force_a);
            }
            o.RecordValue("wereForceNodesAlreadyAdjacent", forceNodesAlreadyAdjacent, OperationValueType.Private);

            o.RecordValue("edge_id", e.Id, OperationValueType.Private);
        }

        

        private void Core_CreateEdge_Undo(Model model, BaseOperation o)
        {
            // Nodes are fetched as plain Node, since the undo touches only the adjacency and
            // incident lists that both kinds share.
            Node topo_a = model.GetNode(o.GetValue<int>("topo_a_id"));
            Node topo_b = model.GetNode(o.GetValue<int>("topo_b_id"));
            Node force_a = model.GetNode(o.GetValue<int>("force_a_id"));
            Node force_b = model.GetNode(o.GetValue<int>("force_b_id"));
            Edge e = model.GetEdge(o.GetValue<int>("edge_id"));

            // it is important to do it in this order in which "creation" is undone, because
            // the parent Node (the one which the numbering is not based on) is the first one checked
            // for edge usage
            // has to be done for force diagram first, since the deletion of the force edge happens first

            if (o.GetValue<bool>("wereForceNodesAlreadyAdjacent") == false)
            {
                force_a.adjacentNodes.Remove(force_b);
                force_b.adjacentNodes.Remove(force_a);
            }
            if (o.GetValue<bool>("wereTopoNodesAlreadyAdjacent") == false)
            {
                topo_a.adjacentNodes.Remove(topo_b);
                topo_b.adjacentNodes.Remove(topo_a);
            }

            force_a.incidentEdges.Remove(e);
            force_b.incidentEdges.Remove(e);

            Edge.WorkWith(typeof(NumericNode));
            force_a.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(force_a.incidentEdges);
            force_b.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(force_b.incidentEdges);
            
            topo_a.incidentEdges.Remove(e);
            topo_b.incidentEdges.Remove(e);

            Edge.WorkWith(typeof(AlphabeticNode));
            topo_a.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(topo_a.incidentEdges);
            topo_b.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(topo_b.incidentEdges);

            // The storage entry goes only after all four nodes have dropped the edge and their
            // polygons have been sorted again; then the counter steps back.
            model.edges.Remove(o.GetValue<int>("edge_id"));

            model.nextElementId--;
        }



        /// <summary>
        /// Records the whole edge as Inputs: type, four node ids, side and form element id. An edge
        /// without a form element is stored with -1.
        /// </summary>
        protected void Core_RemoveEdge(Edge edge)
        {
            ExceptionRoutines.CheckForNullArg(edge);
            ExceptionRoutines.CheckForBelonging(this, edge);
            Recorder.FlagBaseOperation("Core_RemoveEdge", Core_RemoveEdge_Do, Core_RemoveEdge_Undo, out BaseOperation operation);
            operation.RecordInputValue("edge_id", edge.Id);
            operation.RecordInputValue("edge_name", edge.Name);
            operation.RecordInputValue("type", edge.EdgeType);
            operation.RecordInputValue("topo_a_id", edge.Topo_a.Id);
            operation.RecordInputValue("topo_b_id", edge.Topo_b.Id);
            operation.RecordInputValue("force_a_id", edge.Force_a.Id);
            operation.RecordInputValue("force_b_id", edge.Force_b.Id);
            operation.RecordInputValue("form_element_id", edge.AssociatedFormElement?.Id ?? -1);
            operation.RecordInputValue("edge_side", edge.TopoEdgeSide);
            operation.Do(this);
        }

        private void Core_RemoveEdge_Do(Model model, BaseOperation o)
        {
            Edge e = model.GetEdge(o.GetValue<int>("edge_id"));
            // The edge leaves its nodes too; an adjacency goes only with the last edge that made it.
            foreach (Node n in new Node[] { e.Topo_a, e.Topo_b, e.Force_a, e.Force_b }) n.incidentEdges.Remove(e);
            // Example: with two edges between topological nodes 3 and 5, removing one leaves the
            // other in node 3's incident list with 5 as an end, so the adjacency stays; removing
            // the last one drops it. The force side is checked the same way.
            if (!e.Topo_a.IncidentEdges.Any(i => i.Topo_a == e.Topo_b || i.Topo_b == e.Topo_b))
            {
                e.Topo_a.adjacentNodes.Remove(e.Topo_b);
                e.Topo_b.adjacentNodes.Remove(e.Topo_a);
            }
            if (!e.Force_a.IncidentEdges.Any(i => i.Force_a == e.Force_b || i.Force_b == e.Force_b))
            {
                e.Force_a.adjacentNodes.Remove(e.Force_b);
                e.Force_b.adjacentNodes.Remove(e.Force_a);
            }
            // The incident lists changed above, so the four dual polygons are ordered again before
            // the storage entry goes.
            SortDualPolygons(e);
            model.edges.Remove(o.GetValue<int>("edge_id"));
        }

        /// <summary>
        /// Orders the dual polygons of the edge's four nodes again, as Core_CreateEdge_Do does.
        /// </summary>
        private static void SortDualPolygons(Edge e)
        {
            // All four ends are sorted again because adding or removing one edge changes the
            // incident lists of both topological and both force nodes.
            Edge.WorkWith(typeof(AlphabeticNode));
            e.Topo_a.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(e.Topo_a.incidentEdges);
            e.Topo_b.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(e.Topo_b.incidentEdges);
            Edge.WorkWith(typeof(NumericNode));
            e.Force_a.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(e.Force_a.incidentEdges);
            e.Force_b.dualPolygon_nodes = StorageUtil.SortCycle<Edge, Node>(e.Force_b.incidentEdges);
        }

        private void Core_RemoveEdge_Undo(Model model, BaseOperation o)
        {
            NumericNode topo_a = model.GetNumericNode(o.GetValue<int>("topo_a_id"));
            NumericNode topo_b = model.GetNumericNode(o.GetValue<int>("topo_b_id"));
            AlphabeticNode force_a = model.GetAlphabeticNode(o.GetValue<int>("force_a_id"));
            AlphabeticNode force_b = model.GetAlphabeticNode(o.GetValue<int>("force_b_id"));
            FormElement associatedFormElement = model.GetFormElement(o.GetValue<int>("form_element_id"));

            // A new edge object with the recorded id, name, type, side and form element.
            // References to the removed edge do not point to it, which is why later Do methods
            // fetch edges by id.
            Edge e = new Edge(
                o.GetValue<int>("edge_id"), 
                o.GetValue<EdgeType>("type"), 
                topo_a, topo_b, force_a, force_b)
            {
                Name = o.GetValue<string>("edge_name"),
                AssociatedFormElement = associatedFormElement,
                TopoEdgeSide = o.GetValue<Side>("edge_side")
            };

            model.edges.Add(e);
            // The restored edge joins all four nodes' incident lists. Adjacency is added only
            // where it is missing, so a pair still joined by another edge is not linked twice.
            foreach (Node n in new Node[] { topo_a, topo_b, force_a, force_b }) n.incidentEdges.Add(e);
            if (!topo_a.adjacentNodes.Contains(topo_b))
            {
                topo_a.adjacentNodes.Add(topo_b);
                topo_b.adjacentNodes.Add(topo_a);
            }
            if (!force_a.adjacentNodes.Contains(force_b))
            {
                force_a.adjacentNodes.Add(force_b);
                force_b.adjacentNodes.Add(force_a);
            }
            SortDualPolygons(e);
        }

            /// <summary>
            /// Returns without recording anything when the edge already has this element. Otherwise
            /// it records whether the edge had an element and, only in that case, the former
            /// element's id, which both Do and Undo read.
            /// </summary>
            protected void Core_ChangeAssociatedFormElement(Edge edge, FormElement barOrForce)
            {
                ExceptionRoutines.CheckForNullArg(edge, barOrForce);
                ExceptionRoutines.CheckForBelonging(this, edge, barOrForce);

                if (edge.AssociatedFormElement == barOrForce) return;
               
                Recorder.FlagBaseOperation("Core_ChangeAssociatedFormElement", 
                    Core_ChangeAssociatedFormElement_Do, Core_ChangeAssociatedFormElement_Undo, out BaseOperation operation);

                operation.RecordInputValue("formElement_id", barOrForce.Id);
                operation.RecordInputValue("edge_id", edge.Id);

                bool was_associated = edge.AssociatedFormElement != null;
                operation.RecordInputValue("was_associated", was_associated);
                if (edge.AssociatedFormElement != null) operation.RecordInputValue("formerElement_id", edge.AssociatedFormElement.Id);
                
                operation.Do(this);
            }

            private void Core_ChangeAssociatedFormElement_Do(Model model, BaseOperation o)
            {
                Edge edge = model.edges[o.GetValue<int>("edge_id")]; // this is necessary since edge was recreated during remove and is now no longer the same object                
                
                // With a former element, the edge first leaves that element's list, then joins the
                // new element's list, so only the new element lists it.
                if (o.GetValue<bool>("was_associated"))
                {
                    FormElement formElement = model.GetFormElement(o.GetValue<int>("formerElement_id"));
                    formElement.edges.Remove(edge);
                }                    

                FormElement toAssign = model.GetFormElement(o.GetValue<int>("formElement_id"));
                edge.AssociatedFormElement = toAssign;

                toAssign.edges.Add(edge);
            }

            /// <summary>
            /// Reverses Do: the edge leaves the assigned element's list, then goes back to its
            /// former element, or is left with none when was_associated is false.
            /// </summary>
            private void Core_ChangeAssociatedFormElement_Undo(Model model, BaseOperation o)
            {
                Edge edge = model.edges[o.GetValue<int>("edge_id")]; // this is necessary since edge was recreated during remove and is now no longer the same object                

                FormElement toRemove = model.GetFormElement(o.GetValue<int>("formElement_id"));
                toRemove.edges.Remove(edge);

                if (o.GetValue<bool>("was_associated"))
                {
                    FormElement elementToReassign = model.GetFormElement(o.GetValue<int>("formerElement_id"));
                    edge.AssociatedFormElement = elementToReassign;

                    elementToReassign.edges.Add(edge);
                }                   
                else
                {
                    edge.AssociatedFormElement = null;
                }
            }

            /// <summary>
            /// Only the new side and the edge id are Inputs; Do captures the previous side.
            /// </summary>
            protected void Core_ChangeTopoEdgeSide (Edge edge, Side side)
            {
                ExceptionRoutines.CheckForNullArg(edge);
                ExceptionRoutines.CheckForBelonging(this, edge);

                Recorder.FlagBaseOperation("Core_ChangeTopoEdgeSide", 
                    Core_ChangeTopoEdgeSide_Do, Core_ChangeTopoEdgeSide_Undo, out BaseOperation operation);

                operation.RecordInputValue("side", side);
                operation.RecordInputValue("edge_id", edge.Id);

                operation.Do(this);
            }

            private void Core_ChangeTopoEdgeSide_Do(Model model, BaseOperation o)
            {
                Edge edge = model.edges[o.GetValue<int>("edge_id")]; // this is necessary since edge was recreated during remove and is now no longer the same object
                // former_side is recorded on each run of Do, so a redo captures the side current
                // at that moment and the undo restores exactly that.
                o.RecordValue("former_side", edge.TopoEdgeSide, OperationValueType.Private);
                edge.TopoEdgeSide = o.GetValue<Side>("side");
            }

            private void Core_ChangeTopoEdgeSide_Undo(Model model, BaseOperation o)
            {
                Edge edge = model.edges[o.GetValue<int>("edge_id")]; // this is necessary since edge was recreated during remove and is now no longer the same object
                edge.TopoEdgeSide = o.GetValue<Side>("former_side");
            }

            /// <summary>
            /// Records the new domain and, only if the node had one, the former domain, so the undo
            /// can put back either that domain or null.
            /// </summary>
            protected void Core_AssignVisibilityDomain(RealNumericNode node, Domain visibilityDomain)
            {
                ExceptionRoutines.CheckForNullArg(node, visibilityDomain);
                ExceptionRoutines.CheckForBelonging(this, node);
                Recorder.FlagBaseOperation("Core_AssignVisibilityDomain", 
                    Core_AssignVisibilityDomain_Do, Core_AssignVisibilityDomain_Undo, out BaseOperation operation);

                operation.RecordInputValue("node_id", node.Id);
                operation.RecordInputValue("visibility_domain", visibilityDomain);

                var had_domain = node.VisibilityDomain != null;
                operation.RecordInputValue("had_domain", had_domain);
                if (had_domain) operation.RecordInputValue("former_domain", node.VisibilityDomain);

                operation.Do(this);
            }

            private void Core_AssignVisibilityDomain_Do(Model model, BaseOperation o)
            {
                RealNumericNode node = model.GetRealNumericNode(o.GetValue<int>("node_id"));                
                node.VisibilityDomain = o.GetValue<Domain>("visibility_domain");
            }

            private void Core_AssignVisibilityDomain_Undo(Model model, BaseOperation o)
            {
                RealNumericNode node = model.GetRealNumericNode(o.GetValue<int>("node_id"));
                
                if (o.GetValue<bool>("had_domain")) node.VisibilityDomain = o.GetValue<Domain>("former_domain");
                else node.VisibilityDomain = null;
            }

            /// <summary>
            /// The former graph coordinate is recorded as an Input when the operation is flagged,
            /// unlike the edge side, which Do captures; the undo restores this snapshot.
            /// </summary>
            protected void Core_ChangeGraphCoord(Node node, Coord2D new_position)
            {
                ExceptionRoutines.CheckForNullArg(node);
                ExceptionRoutines.CheckForBelonging(this, node);

                Recorder.FlagBaseOperation("Core_ChangeGraphCoord", 
                    Core_ChangeGraphCoord_Do, Core_ChangeGraphCoord_Undo, out BaseOperation operation);

                operation.RecordInputValue("node_id", node.Id);
                operation.RecordInputValue("former_position", node.graphCoord);
                operation.RecordInputValue("new_position", new_position);

                operation.Do(this);
            }

            private void Core_ChangeGraphCoord_Do(Model model, BaseOperation o)
            {
                Node node = model.GetNode(o.GetValue<int>("node_id"));
                node.graphCoord = o.GetValue<Coord2D>("new_position");
            }

            private void Core_ChangeGraphCoord_Undo(Model model, BaseOperation o)
            {
                Node node = model.GetNode(o.GetValue<int>("node_id"));
                node.graphCoord = o.GetValue<Coord2D>("former_position");
            }

            /// <summary>
            /// ScaleDiagram calls this once for each form node, so a scale of the form diagram
            /// becomes one step holding many base operations.
            /// </summary>
            protected void Core_ChangeRealNumericCoord(RealNumericNode node, Coord3D new_position)
            {
                ExceptionRoutines.CheckForNullArg(node);
                ExceptionRoutines.CheckForBelonging(this, node);

                Recorder.FlagBaseOperation("Core_ChangeRealNumericCoord",
                                            Core_ChangeRealNumericCoord_Do, Core_ChangeRealNumericCoord_Undo, out BaseOperation operation);

                operation.RecordInputValue("node_id", node.Id);
                operation.RecordInputValue("former_position", node.Coord);
                operation.RecordInputValue("new_position", new_position);

                operation.Do(this);
            }

            private void Core_ChangeRealNumericCoord_Do(Model model, BaseOperation o)
            {
                RealNumericNode node = model.GetRealNumericNode(o.GetValue<int>("node_id"));
                node.Coord = o.GetValue<Coord3D>("new_position").ToPoint3d();
            }

            private void Core_ChangeRealNumericCoord_Undo(Model model, BaseOperation o)
            {
                RealNumericNode node = model.GetRealNumericNode(o.GetValue<int>("node_id"));
                node.Coord = o.GetValue<Coord3D>("former_position").ToPoint3d();
            }

            /// <summary>
            /// ScaleDiagram calls this once for each alphabetic node; the former position is
            /// recorded at flag time, like the graph coordinate change.
            /// </summary>
            protected void Core_ChangeAlphabeticCoord(AlphabeticNode node, Coord3D new_position)
            {
                ExceptionRoutines.CheckForNullArg(node);
                ExceptionRoutines.CheckForBelonging(this, node);

                Recorder.FlagBaseOperation("Core_ChangeAlphabeticCoord",
                                            Core_ChangeAlphabeticCoord_Do, Core_ChangeAlphabeticCoord_Undo, out BaseOperation operation);

                operation.RecordInputValue("node_id", node.Id);
                operation.RecordInputValue("former_position", node.Coord);
                operation.RecordInputValue("new_position", new_position);

                operation.Do(this);
            }

            private void Core_ChangeAlphabeticCoord_Do(Model model, BaseOperation o)
            {
                AlphabeticNode node = model.GetAlphabeticNode(o.GetValue<int>("node_id"));
                node.Coord = o.GetValue<Coord3D>("new_position").ToPoint3d();
            }

            private void Core_ChangeAlphabeticCoord_Undo(Model model, BaseOperation o)
            {
                AlphabeticNode node = model.GetAlphabeticNode(o.GetValue<int>("node_id"));
                node.Coord = o.GetValue<Coord3D>("former_position").ToPoint3d();
            }

            /// <summary>
            /// A public base operation: called alone it becomes its own top-level step, while
            /// ChangeName wraps it in a standard step. A name that fails IsAlphabetic throws an
            /// ArgumentException before anything is recorded.
            /// </summary>
            public void ChangeNameOfAlphabeticNode(AlphabeticNode node, string new_name)
            {
                ExceptionRoutines.CheckForNullArg(node);
                ExceptionRoutines.CheckForBelonging(this, node);
                if (!new_name.IsAlphabetic()) throw new ArgumentException("The AlphabeticNode new_name must be alphabetic");

                Recorder.FlagBaseOperation("ChangeNameOfAlphabeticNode",
                    ChangeNameOfAlphabeticNode_Do, ChangeNameOfAlphabeticNode_Undo, out BaseOperation operation);

                operation.RecordInputValue("node_id", node.Id);
                operation.RecordInputValue("former_name", node.Name);
                operation.RecordInputValue("new_name", new_name);

                operation.Do(this);
            }

            private void ChangeNameOfAlphabeticNode_Do(Model model, BaseOperation o)
            {
                AlphabeticNode node = model.GetAlphabeticNode(o.GetValue<int>("node_id"));
                node.Name = o.GetValue<string>("new_name");

                model.alphabeticNodes.UpdateChangeOfName(node);

                //make sure that force out of node update
                foreach (Edge e in node.incidentEdges)
                {
                    // Each incident edge is renamed from the current names of its force nodes. If
                    // node A is renamed C and is an edge's Force_a, that edge's A-B becomes C-B;
                    // the undo recomputes the same way and gets A-B back.
                    e.Name = model.GetNextDefaultName(e);
                    model.edges.UpdateChangeOfName(e);
                }                
            }

            private void ChangeNameOfAlphabeticNode_Undo(Model model, BaseOperation o)
            {
                AlphabeticNode node = model.GetAlphabeticNode(o.GetValue<int>("node_id"));
                node.Name = o.GetValue<string>("former_name");

                model.alphabeticNodes.UpdateChangeOfName(node);

                //make sure that force out of node update
                foreach (Edge e in node.incidentEdges)
                {
                    e.Name = model.GetNextDefaultName(e);
                    model.edges.UpdateChangeOfName(e);
                }
            }

            public void ChangeNameOfNumericNode(NumericNode node, string new_name)
            {
                ExceptionRoutines.CheckForNullArg(node);
                ExceptionRoutines.CheckForBelonging(this, node);
                // Rejects the infinity symbol, text that doesn't parse as an int, and values of
                // zero or less. Example: 7 passes, while 0, -3 and the infinity symbol fail.
                if (new_name == StringRoutines.INFINITY.ToString()) throw new ArgumentException("The NumericNode new_name cannot be the infinity character");

                // yep, how sady ***.TryParse() does not validate that the int is greater than 0, thus I have to check that too
                bool isInt = int.TryParse(new_name, out int answer);
                if (!isInt) throw new ArgumentException("The NumericNode new_name must be a number");
                else if (answer <= 0) throw new ArgumentException("The NumericNode new_name must be greater than zero"); 

                Recorder.FlagBaseOperation("ChangeNameOfNumericNode",
                    ChangeNameOfNumericNode_Do, ChangeNameOfNumericNode_Undo, out BaseOperation operation);

                operation.RecordInputValue("node_id", node.Id);
                operation.RecordInputValue("former_name", node.Name);
                operation.RecordInputValue("new_name", new_name);

                operation.Do(this);
            }

            private void ChangeNameOfNumericNode_Do(Model model, BaseOperation o)
            {
                NumericNode node = model.GetNumericNode(o.GetValue<int>("node_id"));
                node.Name = o.GetValue<string>("new_name");

                model.numericNodes.UpdateChangeOfName(node);

                //make sure that force out of node update
                foreach (Edge e in node.incidentEdges)
                {
                    // Only Bar_Double edges rename their bar, with the bar's default name from
                    // its form nodes.
                    if (e.EdgeType == EdgeType.Bar_Double)
                    {
                        // The cast expects each Bar_Double edge on the node to carry a Bar. The
                        // bar's new name is Form_a-Form_b from its own nodes' names, such as 3-5.
                        e.AssociatedFormElement.Name = model.GetNextDefaultName(e.AssociatedFormElement);
                        model.bars.UpdateChangeOfName((Bar)e.AssociatedFormElement);
                    }
                }
            }

            private void ChangeNameOfNumericNode_Undo(Model model, BaseOperation o)
            {
                NumericNode node = model.GetNumericNode(o.GetValue<int>("node_id"));
                node.Name = o.GetValue<string>("former_name");

                model.numericNodes.UpdateChangeOfName(node);

                //make sure that force out of node update
                foreach (Edge e in node.incidentEdges)
                {
                    if (e.EdgeType == EdgeType.Bar_Double)
                    {
                        e.AssociatedFormElement.Name = model.GetNextDefaultName(e.AssociatedFormElement);
                        model.bars.UpdateChangeOfName((Bar)e.AssociatedFormElement);
                    }
                }
            }
            /// <summary>
            /// Accepts any int of zero or more and stores it as F_ plus the parsed number, so 7,
            /// 007 and +7 all become F_7. Negative numbers and non-numbers throw before anything is
            /// recorded.
            /// </summary>
            public void ChangeNameOfForce(Force force, string new_name)
            {
                ExceptionRoutines.CheckForNullArg(force);
                ExceptionRoutines.CheckForBelonging(this, force);

                bool isInt = int.TryParse(new_name, out int answer);
                if (!isInt) throw new ArgumentException("The Force new_name must be a number");
                else if (answer < 0) throw new ArgumentException("The Force new_name must be greater than or equal to zero");

                string forceName = forcePrefix + answer.ToString();

                Recorder.FlagBaseOperation("ChangeNameOfForce",
                    ChangeNameOfForce_Do, ChangeNameOfForce_Undo, out BaseOperation operation);

                operation.RecordInputValue("force_id", force.Id);
                operation.RecordInputValue("former_name", force.Name);
                operation.RecordInputValue("new_name", forceName);

                operation.Do(this);
            }

            private void ChangeNameOfForce_Do(Model model, BaseOperation o)
            {
                // The force is fetched by id from storage, since undoing a removal may have
                // replaced the object.
                Force force = model.forces[o.GetValue<int>("force_id")];
                force.Name = o.GetValue<string>("new_name");

                model.forces.UpdateChangeOfName(force);
            }

            private void ChangeNameOfForce_Undo(Model model, BaseOperation o)
            {
                Force force = model.forces[o.GetValue<int>("force_id")];
                force.Name = o.GetValue<string>("former_name");

                model.forces.UpdateChangeOfName(force);
            }

            /// <summary>
            /// Generates a name for an element instance in the model to be created.
            /// </summary>
            /// <param name="e"></param>
            /// <returns></returns>
            private string GetNextDefaultName(Element e)
            {                
                // Case order matters: the node with id 0 is tested before the general numeric
                // case. Count-based names use the count before the new element is added, so with
                // four forces stored the next one is F_4. Edge and bar names come from their end
                // names and can be recomputed at any time, as the rename methods do.
                switch (e)
                {
                    case AlphabeticNode n:
                        return alphabeticNodes.Count.ToAlphabetic();

                    case NumericNode n when n.Id == 0:
                        return StringRoutines.INFINITY.ToString();

                    case NumericNode n:
                        return numericNodes.Count.ToString();

                    case Edge edge:
                        return edge.Force_a.Name + "-" + edge.Force_b.Name;

                    case Bar bar:
                        return bar.Form_a.Name + "-" + bar.Form_b.Name;

                    case Force f:
                        return forcePrefix + forces.Count.ToString();

                    default:
                        throw new InvalidOperationException("The object e is not supported");
                }
            }

            /// <summary>
            /// Uppercases the name and, when it splits into exactly two parts at a hyphen, swaps
            /// them: a-b gives B-A, f_3 gives F_3, and a-b-c stays A-B-C.
            /// </summary>
            public static string ReturnAlternativeElementName(string name)
            {
                //there is only the method for edge naming which requires this
                string[] splitted_name = name.ToUpper().Split('-');
                if (splitted_name.Length == 2) // we have an edge
                {
                    return splitted_name[1] + "-" + splitted_name[0];
                }
                else return name.ToUpper();
            }
        #endregion Core
        #region methods visible to the gui
        /// <summary>
        /// Records a single virtual node creation at graph coordinate (0, 3) as its own top-level
        /// step.
        /// </summary>
        public void TestOperation()
        {
            
            Core_CreateVirtualNumericNode(new Coord2D(0,3) );
        }
        /// <summary>
        /// Wraps the rename in a standard step named ChangeName, so one undo reverts it together
        /// with the edge or bar renames its Do makes. AlphabeticNode is tested before NumericNode,
        /// and each branch applies its own name rules.
        /// </summary>
        public void ChangeName(Node node, string new_name)
        {
            ExceptionRoutines.CheckForNullArg(node, new_name);
            ExceptionRoutines.CheckForBelonging(this, node);

            Recorder.FlagOperationStart("ChangeName", node, new_name);

            switch (node)
            {
                case AlphabeticNode alphanode:
                    ChangeNameOfAlphabeticNode(alphanode, new_name);
                    break;
                case NumericNode numericnode:
                    ChangeNameOfNumericNode(numericnode, new_name);
                    break;
                default:
                    throw new InvalidOperationException("The object node is not a supported node");
            }
            Recorder.FlagOperationEnd();
        }

        /// <summary>
        /// One outer step holds a nested ChangeName for each pair. Nested starts don't discard redo
        /// history, and one undo reverts every rename in the list.
        /// </summary>
        public void ChangeNames(List<Tuple<Node, string>> nodesAndNames)
        {
            ExceptionRoutines.CheckForNullArg(nodesAndNames);

            Recorder.FlagOperationStart("ChangeNames", nodesAndNames);

            foreach (var pair in nodesAndNames) ChangeName(pair.Item1, pair.Item2);

            Recorder.FlagOperationEnd();
        }

        public void ChangeName(Force force, string new_name)
        {
            ExceptionRoutines.CheckForNullArg(force, new_name);
            ExceptionRoutines.CheckForBelonging(this, force);

            Recorder.FlagOperationStart("ChangeName", force, new_name);

            ChangeNameOfForce(force, new_name);

            Recorder.FlagOperationEnd();
        }

        public void ChangeNames(List<Tuple<Force, string>> forcesAndNames)
        {
            ExceptionRoutines.CheckForNullArg(forcesAndNames);

            Recorder.FlagOperationStart("ChangeNames", forcesAndNames);

            foreach (var pair in forcesAndNames) ChangeName(pair.Item1, pair.Item2);

            Recorder.FlagOperationEnd();
        }
        #endregion methods visible to the gui
        #region higher methods
        /// <summary>
        /// Overload which takes an associated object, can be used to create a new edge elements 
        /// - between (topo_a, force_a) and (topo_b, force_b)
        /// - associated with the bar or strut "associatedObject"
        /// </summary>
        /// <param name="type"></param>
        /// <param name="topo_a"></param>
        /// <param name="topo_b"></param>
        /// <param name="force_a"></param>
        /// <param name="force_b"></param>
        /// <param name="associatedObject"></param>
        protected Edge Core_CreateEdge(EdgeType type, NumericNode topo_a, NumericNode topo_b, AlphabeticNode force_a, AlphabeticNode force_b,
            FormElement associatedObject)
        {
            // Puts edge creation and association into one standard step named Core_CreateEdge;
            // GetFormDiagramObjects looks inside it for the base Core_CreateEdge and its edge_id.
            // Undoing the step clears the association first, then removes the edge.
            ExceptionRoutines.CheckForNullArg(topo_a, topo_b, force_a, force_b, associatedObject);
            ExceptionRoutines.CheckForBelonging(this, topo_a, topo_b, force_a, force_b, associatedObject);

            Recorder.FlagOperationStart("Core_CreateEdge", topo_a, topo_b, force_a, force_b, associatedObject);

            Edge edge = Core_CreateEdge(type, topo_a, topo_b, force_a, force_b);
            Core_ChangeAssociatedFormElement(edge, associatedObject);

            Recorder.FlagOperationEnd();
            return edge;
        }

        /// <summary>
        /// Sends the node to the virtual or real removal inside one step; only the node id appears
        /// among the step's arguments.
        /// </summary>
        protected void Core_Remove(NumericNode node)
        {
            ExceptionRoutines.CheckForNullArg(node);
            ExceptionRoutines.CheckForBelonging(this, node);

            Recorder.FlagOperationStart("Core_Remove", node.Id);

            switch (node)
            {
                case VirtualNumericNode vn:
                    Core_RemoveVirtualNumericNode(vn);
                    break;
                case RealNumericNode rn:
                    Core_RemoveRealNumericNode(rn);
                    break;
                default:
                    throw new ArgumentException("node is not a supported type");
            }
            Recorder.FlagOperationEnd();
        }

        /// <summary>
        /// Virtual and real numeric nodes are tested before AlphabeticNode. Each branch adds one
        /// base operation under a step named Core_Remove.
        /// </summary>
        protected void Core_Remove(Element element)
        {
            ExceptionRoutines.CheckForNullArg(element);
            ExceptionRoutines.CheckForBelonging(this, element);

            Recorder.FlagOperationStart("Core_Remove", element.Id);

            switch (element)
            {
                
                case VirtualNumericNode vn:
                    Core_RemoveVirtualNumericNode(vn);
                    break;
                case RealNumericNode rn:
                    Core_RemoveRealNumericNode(rn);
                    break;
                case AlphabeticNode an:
                    Core_RemoveAlphabeticNode(an);
                    break;
                case Force f:
                    Core_RemoveForce(f);
                    break;
                case Bar b:
                    Core_RemoveBar(b);
                    break;
                case Edge e:
                    Core_RemoveEdge(e);
                    break;
                default:
                    throw new ArgumentException("element is not a supported type");
            }
            Recorder.FlagOperationEnd();
        }

        /// <summary>
        /// One outer Core_Remove step holds a nested step for each element, so a single undo
        /// restores the whole list.
        /// </summary>
        protected void Core_Remove(List<Element> elements)
        {
            ExceptionRoutines.CheckForNullArg(elements);
            ExceptionRoutines.CheckForBelonging(this, elements);
            Recorder.FlagOperationStart("Core_Remove", elements.Ids());

            foreach (Element e in elements) Core_Remove(e);

            Recorder.FlagOperationEnd();
        }

        /// <summary>
        /// Puts every removal under one Core_RemoveAll step, going through numeric nodes,
        /// alphabetic nodes, edges, forces and bars in that order.
        /// </summary>
        protected void Core_RemoveAll()
        {
            Recorder.FlagOperationStart("Core_RemoveAll");

            foreach (NumericNode element in numericNodes) Core_Remove(element);
            foreach (AlphabeticNode element in alphabeticNodes) Core_Remove(element);
            foreach (Edge element in edges) Core_Remove(element);
            foreach (Force element in forces) Core_Remove(element);
            foreach (Bar element in bars) Core_Remove(element);

            Recorder.FlagOperationEnd();
        }
        #endregion higher methods
        #region other methods

        #region datasets        
        /// <summary>
        /// Builds a fixed sample in three top-level steps: nodes, then forces with single edges,
        /// then bars with double edges. One undo therefore takes back only the last group. The
        /// steps create 10 real numeric nodes, 5 virtual ones besides the node at infinity, 24
        /// alphabetic nodes, 7 forces, 20 bars and 38 edges.
        /// </summary>
        public void Build3DSampleStructure()
        {
            Recorder.FlagOperationStart("Build3DSampleStructure_nodes");

            RealNumericNode form_a = CreateRealNumericNode(new Coord3D(0, 5, 10), new Coord2D(0, -16));
            RealNumericNode form_b = CreateRealNumericNode(new Coord3D(3.92857, 6.05469, 7.38095), new Coord2D(0, -18));
            RealNumericNode form_c = CreateRealNumericNode(new Coord3D(6.07143, 6.05469, 5.95238), new Coord2D(0, -22));
            RealNumericNode form_d = CreateRealNumericNode(new Coord3D(5, 3.94531, 6.66667), new Coord2D(0, -20));
            RealNumericNode form_e = CreateRealNumericNode(new Coord3D(10, 5, 3.33333), new Coord2D(0, -24));
            RealNumericNode form_g = CreateRealNumericNode(new Coord3D(20, 5, 0), new Coord2D(0, -38));
            RealNumericNode form_i = CreateRealNumericNode(new Coord3D(10, 0, 0), new Coord2D(0, -32));
            RealNumericNode form_m = CreateRealNumericNode(new Coord3D(10, 10, 0), new Coord2D(0, -36));
            RealNumericNode form_n = CreateRealNumericNode(new Coord3D(0, 0, 0), new Coord2D(0, -14));
            RealNumericNode form_o = CreateRealNumericNode(new Coord3D(0, 10, 0), new Coord2D(0, -10));

            VirtualNumericNode topo_ = NodeAtInfinity;
            // The node at infinity keeps its X graph coordinate and only its Y changes; this is
            // recorded inside the nodes step.
            Core_ChangeGraphCoord(topo_, new Coord2D(topo_.graphCoord.X, -8));

            VirtualNumericNode topo_r = Core_CreateVirtualNumericNode(new Coord2D(0, -12));
            VirtualNumericNode topo_s = Core_CreateVirtualNumericNode(new Coord2D(0, -26));
            VirtualNumericNode topo_t = Core_CreateVirtualNumericNode(new Coord2D(0, -30));
            VirtualNumericNode topo_u = Core_CreateVirtualNumericNode(new Coord2D(0, -28));
            VirtualNumericNode topo_v = Core_CreateVirtualNumericNode(new Coord2D(0, -34));

            AlphabeticNode force_w = CreateAlphabeticNode(new Coord3D(45, 0, 10));
            AlphabeticNode force_x = CreateAlphabeticNode(new Coord3D(45, 0, 7.5));
            AlphabeticNode force_y = CreateAlphabeticNode(new Coord3D(45, -1, 5));
            AlphabeticNode force_z = CreateAlphabeticNode(new Coord3D(45, 0, 2.5));
            AlphabeticNode force_aa = CreateAlphabeticNode(new Coord3D(45, 0, 0));
            AlphabeticNode force_ab = CreateAlphabeticNode(new Coord3D(52.5, 0, 5));
            AlphabeticNode force_ac = CreateAlphabeticNode(new Coord3D(37.5, 0, 5));
            AlphabeticNode force_ad = CreateAlphabeticNode(new Coord3D(37.5, -5, 5));
            AlphabeticNode force_ae = CreateAlphabeticNode(new Coord3D(52.5, -5, 5));
            AlphabeticNode force_af = CreateAlphabeticNode(new Coord3D(37.5, -7.5, 10));
            AlphabeticNode force_ag = CreateAlphabeticNode(new Coord3D(52.5, -7.5, 0));
            AlphabeticNode force_ah = CreateAlphabeticNode(new Coord3D(44.1, -5.72813, 5.6));
            AlphabeticNode force_ai = CreateAlphabeticNode(new Coord3D(45, -7.5, 5));
            AlphabeticNode force_aj = CreateAlphabeticNode(new Coord3D(44.1, -9.27187, 5.6));
            AlphabeticNode force_ak = CreateAlphabeticNode(new Coord3D(30, 0, 10));
            AlphabeticNode force_al = CreateAlphabeticNode(new Coord3D(60, 0, 0));
            AlphabeticNode force_am = CreateAlphabeticNode(new Coord3D(37.5, -3.75, 7.5));
            AlphabeticNode force_an = CreateAlphabeticNode(new Coord3D(52.5, -3.75, 2.5));
            AlphabeticNode force_ao = CreateAlphabeticNode(new Coord3D(30, 3.75, 7.5));
            AlphabeticNode force_ap = CreateAlphabeticNode(new Coord3D(60, 3.75, 2.5));
            AlphabeticNode force_aq = CreateAlphabeticNode(new Coord3D(37.5, 11.25, 7.5));
            AlphabeticNode force_ar = CreateAlphabeticNode(new Coord3D(52.5, 11.25, 2.5));
            AlphabeticNode force_as = CreateAlphabeticNode(new Coord3D(37.5, 3.75, 7.5));
            AlphabeticNode force_at = CreateAlphabeticNode(new Coord3D(52.5, 3.75, 2.5));
            Recorder.FlagOperationEnd();

            Recorder.FlagOperationStart("Build3DSampleStructure_forces");
            // The forces are created before the edges below that take them as associated elements;
            // form_g carries two forces.
            Force force_forma_0 = Core_CreateForce(form_a, false);
            Force force_formo_3000 = Core_CreateForce(form_o, true);
            Force force_formn_3000 = Core_CreateForce(form_n, true);
            Force force_formi_0 = Core_CreateForce(form_i, false);
            Force force_formm_0 = Core_CreateForce(form_m, false);
            Force force_formg_0 = Core_CreateForce(form_g, false);
            Force force_forng_0 = Core_CreateForce(form_g, false);

            // Each six-argument Core_CreateEdge call is a nested standard step that creates the
            // edge and attaches the given force to it.
            Edge _1 = Core_CreateEdge(EdgeType.Force_Single, topo_, form_o, force_ac, force_w, force_formo_3000);
            Edge _2 = Core_CreateEdge(EdgeType.Force_Single, topo_r, topo_, force_ab, force_ac, force_forma_0);
            Edge _3 = Core_CreateEdge(EdgeType.Force_Single, topo_, form_n, force_aa, force_ab, force_formn_3000);
            Edge _4 = Core_CreateEdge(EdgeType.Force_Single, form_i, topo_, force_z, force_aa, force_formi_0);
            Edge _5 = Core_CreateEdge(EdgeType.Force_Single, form_m, topo_, force_w, force_x, force_formm_0);
            Edge _6 = Core_CreateEdge(EdgeType.Force_Single, form_g, topo_, force_x, force_y, force_formg_0);
            Edge _7 = Core_CreateEdge(EdgeType.Force_Single, form_g, topo_, force_y, force_z, force_forng_0);

            // Sides are set once all edges exist; each call is one base operation inside the
            // forces step.
            Core_ChangeTopoEdgeSide(_1, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_2, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_3, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_4, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_5, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_6, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_7, Side.Left_Inside);

            Recorder.FlagOperationEnd();

            Recorder.FlagOperationStart("Build3DSampleStructure_bars");
            // The bars come before the double edges that reference them; some bars, such as
            // form_bar_oi, are associated with several edges.
            Bar form_bar_ao = Core_CreateBar(form_a, form_o);
            Bar form_bar_an = Core_CreateBar(form_a, form_n);
            Bar form_bar_no = Core_CreateBar(form_n, form_o);
            Bar form_bar_om = Core_CreateBar(form_o, form_m);
            Bar form_bar_mg = Core_CreateBar(form_m, form_g);
            Bar form_bar_gi = Core_CreateBar(form_g, form_i);
            Bar form_bar_in = Core_CreateBar(form_i, form_n);
            Bar form_bar_im = Core_CreateBar(form_i, form_m);
            Bar form_bar_ie = Core_CreateBar(form_i, form_e);
            Bar form_bar_em = Core_CreateBar(form_e, form_m);
            Bar form_bar_eg = Core_CreateBar(form_e, form_g);
            Bar form_bar_ed = Core_CreateBar(form_e, form_d);
            Bar form_bar_ec = Core_CreateBar(form_e, form_c);
            Bar form_bar_dc = Core_CreateBar(form_d, form_c);
            Bar form_bar_db = Core_CreateBar(form_d, form_b);
            Bar form_bar_bc = Core_CreateBar(form_b, form_c);
            Bar form_bar_ab = Core_CreateBar(form_a, form_b);
            Bar form_bar_ad = Core_CreateBar(form_a, form_d);
            Bar form_bar_oi = Core_CreateBar(form_o, form_i);
            Bar form_bar_mn = Core_CreateBar(form_m, form_n);

            Edge _1Form = Core_CreateEdge(EdgeType.Bar_Double, form_o, topo_r, force_ac, force_ad, form_bar_no);
            Edge _2Form = Core_CreateEdge(EdgeType.Bar_Double, form_o, form_a, force_ad, force_af, form_bar_ao);
            Edge _3Form = Core_CreateEdge(EdgeType.Bar_Double, form_o, topo_s, force_af, force_ak, form_bar_oi);
            Edge _4Form = Core_CreateEdge(EdgeType.Bar_Double, form_o, form_m, force_ak, force_w, form_bar_om);
            Edge _5Form = Core_CreateEdge(EdgeType.Bar_Double, topo_r, form_n, force_ab, force_ae, form_bar_no);
            // This is the only Force_Double edge here; it is tied to the force at form_a instead
            // of a bar.
            Edge _6Form = Core_CreateEdge(EdgeType.Force_Double, topo_r, form_a, force_ae, force_ad, force_forma_0);
            Edge _7Form = Core_CreateEdge(EdgeType.Bar_Double, form_n, form_a, force_ag, force_ae, form_bar_an);
            Edge _8Form = Core_CreateEdge(EdgeType.Bar_Double, form_n, topo_t, force_al, force_ag, form_bar_mn);
            Edge _9Form = Core_CreateEdge(EdgeType.Bar_Double, form_n, form_i, force_aa, force_al, form_bar_in);
            Edge _10Form = Core_CreateEdge(EdgeType.Bar_Double, form_a, form_b, force_af, force_ah, form_bar_ab);
            Edge _11Form = Core_CreateEdge(EdgeType.Bar_Double, form_a, form_d, force_ah, force_ag, form_bar_ad);
            Edge _12Form = Core_CreateEdge(EdgeType.Bar_Double, form_b, form_d, force_ai, force_ah, form_bar_db);
            Edge _13Form = Core_CreateEdge(EdgeType.Bar_Double, form_b, form_c, force_af, force_ai, form_bar_bc);
            Edge _14Form = Core_CreateEdge(EdgeType.Bar_Double, form_d, form_c, force_aj, force_ai, form_bar_dc);
            Edge _15Form = Core_CreateEdge(EdgeType.Bar_Double, form_d, form_e, force_aj, force_ag, form_bar_ed);
            Edge _16Form = Core_CreateEdge(EdgeType.Bar_Double, form_c, form_e, force_af, force_aj, form_bar_ec);
            Edge _17Form = Core_CreateEdge(EdgeType.Bar_Double, form_e, topo_s, force_af, force_am, form_bar_em);
            Edge _18Form = Core_CreateEdge(EdgeType.Bar_Double, form_e, topo_u, force_am, force_an, form_bar_eg);
            Edge _19Form = Core_CreateEdge(EdgeType.Bar_Double, form_e, topo_t, force_an, force_ag, form_bar_ie);
            Edge _20Form = Core_CreateEdge(EdgeType.Bar_Double, topo_s, topo_u, force_am, force_ao, form_bar_oi);
            Edge _21Form = Core_CreateEdge(EdgeType.Bar_Double, topo_s, form_m, force_ak, force_ao, form_bar_em);
            Edge _22Form = Core_CreateEdge(EdgeType.Bar_Double, topo_u, topo_t, force_ap, force_an, form_bar_mn);
            Edge _23Form = Core_CreateEdge(EdgeType.Bar_Double, topo_u, form_i, force_ap, force_ar, form_bar_oi);
            Edge _24Form = Core_CreateEdge(EdgeType.Bar_Double, topo_u, topo_v, force_aq, force_ar, form_bar_eg);
            Edge _25Form = Core_CreateEdge(EdgeType.Bar_Double, topo_u, form_m, force_aq, force_ao, form_bar_mn);
            Edge _26Form = Core_CreateEdge(EdgeType.Bar_Double, topo_t, form_i, force_ap, force_al, form_bar_ie);
            Edge _27Form = Core_CreateEdge(EdgeType.Bar_Double, form_i, topo_v, force_ar, force_at, form_bar_im);
            Edge _28Form = Core_CreateEdge(EdgeType.Bar_Double, form_i, form_g, force_z, force_at, form_bar_gi);
            Edge _29Form = Core_CreateEdge(EdgeType.Bar_Double, topo_v, form_m, force_aq, force_as, form_bar_im);
            Edge _30Form = Core_CreateEdge(EdgeType.Bar_Double, topo_v, form_g, force_as, force_at, form_bar_eg);
            Edge _31Form = Core_CreateEdge(EdgeType.Bar_Double, form_m, form_g, force_as, force_x, form_bar_mg);

            // One side for each double edge, in the order the edges were created.
            Core_ChangeTopoEdgeSide(_1Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_2Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_3Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_4Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_5Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_6Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_7Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_8Form, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_9Form, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_10Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_11Form, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_12Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_13Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_14Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_15Form, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_16Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_17Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_18Form, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_19Form, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_20Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_21Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_22Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_23Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_24Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_25Form, Side.Left_Inside);
            Core_ChangeTopoEdgeSide(_26Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_27Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_28Form, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_29Form, Side.InBetween_On);
            Core_ChangeTopoEdgeSide(_30Form, Side.Right_Outside);
            Core_ChangeTopoEdgeSide(_31Form, Side.InBetween_On);
            Recorder.FlagOperationEnd();
        }
        #endregion datasets

        #region backbone methods

        /// <summary>
        /// Converts a chosen Bar into three forces : 
        /// - two identical tension or compression forces at the anchor nodes of the chosen Bar
        /// - one force connecting both resulting topo nodes of the two forces
        /// </summary>
        /// <param name="bar"></param>
        public void BarToForces(Bar bar)
        {
            ExceptionRoutines.CheckForNullArg(bar);
            ExceptionRoutines.CheckForBelonging(this, bar);
            
            // Records the whole conversion as one BarToForces step. Both new forces push when the
            // bar is in compression. For a tension bar the new edges run between the bar's two
            // form nodes; for a compression bar both topological ends are the node at infinity.
            Recorder.FlagOperationStart("BarToForces", bar);

            Force force_1 = Core_CreateForce(bar.Form_a, bar.IsInCompression);
            Force force_2 = Core_CreateForce(bar.Form_b, bar.IsInCompression);

            NumericNode association_forceA_1 = !bar.IsInCompression ? bar.Form_a : NodeAtInfinity; 
            NumericNode association_forceB_1 = !bar.IsInCompression ? bar.Form_b : NodeAtInfinity;   

            // New edges are created only when the bar already has edges; the force nodes of its
            // last edge become the pair for the two new edges.
            if (bar.edges.Count > 0)
            {
                AlphabeticNode center_force_A = bar.edges.LastElement.Force_a;
                AlphabeticNode center_force_B = bar.edges.LastElement.Force_b;

                AlphabeticNode center_force_A2;
                AlphabeticNode center_force_B2;

                // The pair is swapped when IsInCompression equals the direction test of the force
                // vector B minus A against the form vector from Form_a to Form_b, and kept
                // otherwise. So a compression bar whose vectors test alike and a tension bar whose
                // vectors don't both swap.
                if (bar.IsInCompression == CompGeometry.IsDirectedLike(center_force_B.Coord - center_force_A.Coord, bar.Form_b.Coord - bar.Form_a.Coord))
                {
                    center_force_A2 = center_force_B;
                    center_force_B2 = center_force_A;
                }
                else
                {
                    center_force_A2 = center_force_A;
                    center_force_B2 = center_force_B;
                }

                // The second force is the first one reversed, so its edge runs the other way.
                Edge e1 = Core_CreateEdge(EdgeType.Force_Single, association_forceA_1, association_forceB_1, center_force_A2, center_force_B2);
                Edge e2 = Core_CreateEdge(EdgeType.Force_Single, association_forceB_1, association_forceA_1, center_force_B2, center_force_A2);
                // The first edge goes to the force at Form_a and the second to the force at
                // Form_b; each call adds a base operation to the same step.
                Core_ChangeAssociatedFormElement(e1, force_1);
                Core_ChangeAssociatedFormElement(e2, force_2);
            }

            // The bar's old edges are removed before the bar itself, all inside the same step, so
            // a single undo restores them together with the bar.
            foreach (Edge edge in bar.edges)
            {
                Core_RemoveEdge(edge);
            }

            Core_Remove(bar);
            
            Recorder.FlagOperationEnd();
        }


        #endregion backbone methods

        
        #region forces and changes of coordinates

        /// <summary>
        /// Universal method to scale the form, topo or force diagram by multiplying the coordinate to the vector scale_factors
        /// The graph coordinates of the topo diagram are based on 2d cortesian planes from -180 to 180 for x and -90 to 90 for y
        /// </summary>
        /// <param name="diagramType"></param>
        /// <param name="scale_factors"></param>
        /// <param name="scale_center"></param>
        public void ScaleDiagram(DiagramType diagramType, Coord3D scale_factors, Coord3D scale_center)
        {
            // Scales each node about scale_center, axis by axis: new = center + (old - center) *
            // factor. Example: center X 1, factor 2 and node X 3 give 1 + (3 - 1) * 2 = 5. A
            // factor of 1 leaves that axis unchanged, and 0 moves every node onto the center.
            ExceptionRoutines.CheckForNullArg(diagramType, scale_factors, scale_center);

            Recorder.FlagOperationStart("ScaleDiagram", diagramType, scale_factors, scale_center);

            if (diagramType == DiagramType.FormDiagram)
            {
                foreach (RealNumericNode node in NodesInFormDiagram)
                    Core_ChangeRealNumericCoord(node, new Coord3D(
                        scale_center.X + (node.Coord.X - scale_center.X) * scale_factors.X,
                        scale_center.Y + (node.Coord.Y - scale_center.Y) * scale_factors.Y,
                        scale_center.Z + (node.Coord.Z - scale_center.Z) * scale_factors.Z));
            }
            else if (diagramType == DiagramType.TopoDiagram)
            {
                // Graph coordinates are 2D, so only the X and Y parts of scale_center and
                // scale_factors are used here; their Z parts are ignored.
                foreach (NumericNode node in NodesInTopoDiagram)
                    Core_ChangeGraphCoord(node, new Coord2D(
                        scale_center.X + (node.GraphCoord.X - scale_center.X) * scale_factors.X,
                        scale_center.Y + (node.GraphCoord.Y - scale_center.Y) * scale_factors.Y
                        ));
            }
            else if (diagramType == DiagramType.ForceDiagram)
            {
                foreach (AlphabeticNode node in NodesInForceDiagram)
                    Core_ChangeAlphabeticCoord(node, new Coord3D(
                        scale_center.X + (node.Coord.X - scale_center.X) * scale_factors.X,
                        scale_center.Y + (node.Coord.Y - scale_center.Y) * scale_factors.Y,
                        scale_center.Z + (node.Coord.Z - scale_center.Z) * scale_factors.Z));
            }

            // A diagram type other than the three handled leaves an empty ScaleDiagram step in the
            // record.
            Recorder.FlagOperationEnd();
        }


        #endregion
        #endregion other methods
    }
}
