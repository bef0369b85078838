/*
 * Inserts, moves and removes service function calls under SW module occurrences by forwarding each
 * request to the occurrence adder of a resolved software module. The constructor accepts exactly
 * two containers, and InitMembers binds all data and relation accessors from the handle. CanAdd,
 * Add, CanRemove and Remove each find the module in one of two ways: an existing function call
 * supplies it through ParentSWModule, and any other object goes through
 * DsEcuService.GetDSEcuServiceSWModule. Add also picks the lowest free service ID, generates the
 * call and its opcode sequence, and links the result into the address hierarchy. It reports
 * failures through the application root's message interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Helpers.Misc;
using torneTec.EIF.Tools;
using torneTec.EIF.Tools.Occurrence;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.EIF.Messages.Definitions;
using torneTec.EIF.Messages.Definitions.Interfaces;

namespace torneTec.EIF.Servicehandler.ACM.dsEcuService.Relation
{
    using torneTec.EIF.Servicehandler.ACM.DsEcuService.Functions;

    /// <summary>
    /// Sets the occurrence relation as Decorated, but the overridden methods pass their work to the
    /// module-specific adder from DsEcuService and not to the decorated accessor.
    /// </summary>
    public class ServiceCall : DecoratorRelationAccessor
    {
        /// <summary>
        /// Cloned in InitMembers. Handle is the lookup source for Access, relation accessors and
        /// naming keys. Flags is passed on to DsEcuService and the generators, and receives the
        /// "SWModuleAdd" entry before module lookups in CanAdd and Add.
        /// </summary>
        private Container Handle, Flags;

        /// <summary>
        /// Reads the entity type name, which decides three things: whether a parent is accepted,
        /// whether an entity may be removed, and which generation branch Add takes.
        /// </summary>
        private IDataAccessor<string> iDatEntityTypeName
        {
            get;
            set;
        }

        private IDataAccessor<string> iDatType
        {
            get;
            set;
        }

        private IDataAccessor<UInt64> iDatAddress
        {
            get;
            set;
        }

        /// <summary>
        /// True for an existing function call that is being moved. In that case its module comes
        /// from iDatParentSWModule, and its own service ID and instance text are reused instead of
        /// new ones being computed.
        /// </summary>
        private IDataAccessor<bool> iDatIsFunctionCall
        {
            get;
            set;
        }

        /// <summary>
        /// Read from existing calls to find a free ID, from a moved call to keep its ID, and from
        /// the new instance to build its display name.
        /// </summary>
        private IDataAccessor<UInt32> iDatServiceID
        {
            get;
            set;
        }

        private IDataAccessor<string> iDatServiceInstance
        {
            get;
            set;
        }

        private IDataAccessor<IObjectBase> iDatParentSWModule
        {
            get;
            set;
        }


        /// <summary>
        /// In Add, the children of a moved function call lead to its first occurrence, whose
        /// configuration original is then read through iRelConfigObjOriginal.
        /// </summary>
        private IRelationAccessor iRelOccurrence
        {
            get;
            set;
        }

        /// <summary>
        /// The children of an original function are the calls that already exist for it; Add scans
        /// them to choose the next service ID.
        /// </summary>
        private IRelationAccessor iRelOccurrenceInverse
        {
            get;
            set;
        }

        private IRelationAccessor iRelOpcodeSequence
        {
            get;
            set;
        }

        /// <summary>
        /// Used for cleanup in three cases: it drops the moved call after a successful move, the
        /// new instance after a failed add, and the passed object when no original is found.
        /// </summary>
        private IRelationAccessor iRelFunctionCallDelete
        {
            get;
            set;
        }


        private IRelationAccessor iRelConfigObjOriginal
        {
            get;
            set;
        }

        /// <summary>
        /// Maps an addressable object to its configuration copy; Add prefers that copy when linking
        /// the new instance.
        /// </summary>
        private IRelationAccessor iRelCopyConfig
        {
            get;
            set;
        }


        /// <summary>
        /// Application root object created in InitMembers; Add sends its error messages through the
        /// root's IFMessages interface.
        /// </summary>
        private Object Tool;

        /// <summary>
        /// Static, so all instances share it. Add resets it to 1 and counts it up on every call, so
        /// its value holds only for the Add in progress.
        /// </summary>
        private static UInt32 ServiceID = 0;

        /// <summary>
        /// Per instance; once the updater processor is registered on the "base" node, later Adds on
        /// this instance skip that lookup.
        /// </summary>
        private Boolean exportProcessorFlag = false;
        
        // Allowed parent entity types
        private static string[] SupportedEntityTypes = { "torneTec_EIF_SWModule_Occurrence" };

        // Allowed entity types for deletion
        private static string[] DeleteableEntityTypes = { "torneTec_EIF_SWModule_dsEcuService_FunctionCall_void_void", 
                                                          "torneTec_EIF_SWModule_dsEcuService_FunctionCall_void_UInt8",
                                                          "torneTec_EIF_SWModule_dsEcuService_FunctionCall_void_UInt16"};
        //defines the argument schema
        private static readonly Type[][] ArgumentSchema = {
             new[] { typeof(Container   ), typeof(Container   ) } 
        };

        /// <summary>
        /// The constructor of this decorator relation accessor
        /// </summary>
        public ServiceCall(System.Collections.IList args)
        {
            // Returns the index of the schema row that args match. With a single row, only case 0
            // (two Containers) can occur, and anything else throws NotSupportedException.
            int argCase = ArgumentParser.CheckArgumentSchema(args, ArgumentSchema);

            //decide which case was given
            switch (argCase)
            {
                case 0:
                    {
                        InitMembers((Container)args[0], (Container)args[1]);
                        break;
                    }
                default:
                    {
                        //we have an unsupported Argument scheme
                        throw new System.NotSupportedException();
                    }
            }      
        }

        /// <summary>
        /// Must complete before any other member runs, because every accessor and the Decorated
        /// relation used below are resolved only here.
        /// </summary>
        private void InitMembers(Container Handle, Container Flags)
        {
            //get references to handles
            this.Handle = Handle.Clone();
            this.Flags = Flags.Clone();

            //get the link to all interfaces required
            Access RelAccessHbc = Handle.Get<Access>();

            // Get the data accessors for all data aspects of the object that must not model specific
            iDatEntityTypeName = RelAccessHbc.DataAspect.GetDataAccessor<string>("EntityTypeName");
            iDatType = RelAccessHbc.DataAspect.GetDataAccessor<string>("Type");
            iDatAddress = RelAccessHbc.DataAspect.GetDataAccessor<ulong>("Address");
            iDatIsFunctionCall = RelAccessHbc.DataAspect.GetDataAccessor<bool>("IsFunctionCall");
            iDatServiceID = RelAccessHbc.DataAspect.GetDataAccessor<uint>("ServiceID");
            iDatServiceInstance = RelAccessHbc.DataAspect.GetDataAccessor<string>("ServiceInstance");
            iDatParentSWModule = RelAccessHbc.DataAspect.GetDataAccessor<IObjectBase>("ParentSWModule");

            // Get the relation accessors for required actions
            iRelOccurrence = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule_Occurrence", Handle);
            iRelOccurrenceInverse = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule_OccurrenceInverse", Handle);
            iRelOpcodeSequence = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Opcode_Sequence", Handle);
            iRelFunctionCallDelete = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_ACM_dsEcu_FunctionCall_Delete", Handle);
            iRelConfigObjOriginal = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Configuration_Object_Original", Handle);
            iRelCopyConfig = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_CopyConfig", Handle);

            base.Decorated = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule_Occurrence");

            Tool = Object.CreateObject<Object>("torneTec.EIF.ApplRoot");
        }

        /// <summary>
        /// Rejects a null parent or a parent whose type is not torneTec_EIF_SWModule_Occurrence. It
        /// then resolves the module and leaves the final decision to that module's occurrence
        /// adder.
        /// </summary>
        public override IResult CanAdd(System.Collections.Generic.IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower)
        {
            if (parent == null)
            {
                return new Result(false, "Element is limited to be inserted beyound a existing function only");
            }

            if (!SupportedEntityTypes.Contains(iDatEntityTypeName.GetValue(parent)))
            {
                return new Result(false, "Element is limited to be inserted beyound occurrences only");
            }


            IObjectBase parentModule = null;
            // Only the first entity of eN decides which module serves the whole batch.
            if (iDatIsFunctionCall.GetValue(eN.FirstOrDefault()))
            {
                parentModule = iDatParentSWModule.GetValue(eN.FirstOrDefault());
            }
            else
            {
                // Writes false under the key that Add sets to true, so the module lookup sees a
                // query rather than an actual insert.
                Flags.Add("SWModuleAdd", false);
                parentModule = DsEcuService.GetDSEcuServiceSWModule(Handle, eN.FirstOrDefault(), parent, Flags);
            }


            if (parentModule == null)
            {
                return new Result(false, "Error: SW Module currently not added to Application");
            }

            IRelationAccessor swModuleOccurrenceAdd = DsEcuService.GetOccurrenceAdder(Handle, parentModule, Flags);

            return swModuleOccurrenceAdd.CanAdd(eN, parent, follower);
        }


        /// <summary>
        /// Adds one object. It registers the updater processor, checks the parent, resolves the
        /// module and original function, and picks a service ID. It then generates the call, links
        /// its addressable and inserts it at the requested place. On failure it cleans up and sends
        /// a message.
        /// </summary>
        public IResult Add(IObjectBase obj, IObjectBase parent, IObjectBase follower)
        {
            // Boxes the service ID so that OrderBy below sorts the existing calls by ID in
            // ascending order.
            Func<IObjectBase, Object> getId = delegate(IObjectBase objService)
            {
                return iDatServiceID.GetValue(objService);
            };

            Access RelAccessHbc = Handle.Get<Access>();
            // Kernel-level access; only the Addressable relation further down is taken from it.
            Access RelAccessKernel = Handle.Get<Access>("DataKernel");
            // The updater processor has to be registered always, even if an error will be returned
            if (!exportProcessorFlag)
            {
                IDataAccessor<IList<string>> iDatProcessors = RelAccessHbc.DataAspect.GetDataAccessor<IList<string>>("Processors");
                IDataAccessor<string> iDatName = RelAccessHbc.DataAspect.GetDataAccessor<string>("Name");

                IRelationAccessor iRelTopLevel = Handle.Get<IRelationAccessor>("torneTec_EIF_Exporter");
                // Used when the handle carries no exporter accessor, in which case one is fetched
                // from the data aspect.
                if (iRelTopLevel == null)
                {
                    iRelTopLevel = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_Exporter", Handle);
                }

                IEnumerable<IObjectBase> topNodes = iRelTopLevel.TopNodes;
                // Only the top node named "base" gets the processor, once. If there is no such node,
                // nothing is registered and the next Add tries again.
                IObjectBase defaultProjNode = topNodes.Where(e => iDatName.GetValue(e) == "base").FirstOrDefault();
                if (defaultProjNode != null)
                {
                    // Set as soon as a "base" node is found, before the processor list is written.
                    exportProcessorFlag = true;
                    IList<string> processors = iDatProcessors.GetValue(defaultProjNode);
                    if (!processors.Contains("torneTec_EIF_Servicehandler_ACM_dsEcuService_Updater"))
                    {
                        processors.Add("torneTec_EIF_Servicehandler_ACM_dsEcuService_Updater");
                    }
                    // The list is written back even when the updater name was already in it.
                    iDatProcessors.SetValue(defaultProjNode, processors);
                }
            }

            if (parent == null)
            {
                return new Result(false, "Parental entity type not supported");
            }
            // The same parent rules as CanAdd, reported here with one message for both failures.
            if (!SupportedEntityTypes.Contains(iDatEntityTypeName.GetValue(parent)))
            {
                return new Result(false, "Parental entity type not supported");
            }

            IObjectBase parentModule = null;
            IObjectBase originalObject = null;
            // For a moved call, the original function is reached through the call's first
            // occurrence and that occurrence's configuration original.
            if (iDatIsFunctionCall.GetValue(obj))
            {
                parentModule = iDatParentSWModule.GetValue(obj);
                IObjectBase objOccurrence = iRelOccurrence.Children(obj).First();
                originalObject = iRelConfigObjOriginal.Children(objOccurrence).FirstOrDefault();
            }
            else
            {
                // True marks a real insert for the module lookup. A newly dropped function is
                // itself the original.
                Flags.Add("SWModuleAdd", true);
                // get the intstance of the module to add the new entity
                parentModule = DsEcuService.GetDSEcuServiceSWModule(Handle, obj, parent, Flags);
                originalObject = obj;
            }
            if (originalObject == null)
            {
                // When no original is found, the passed object is removed from the parent before
                // the method fails.
                iRelFunctionCallDelete.Remove(obj, parent);
                return new Result(false, "Original Object was not found");
            }

            if (parentModule == null)
            {
                return new Result(false, "Error: SW Module currently not added to Application");
            }

            // get acces to the relations the enity has to be linked at
            IRelationAccessor swModuleOccurrenceAdd = DsEcuService.GetOccurrenceAdder(Handle, parentModule, Flags);
            IRelationAccessor iRelOriginalObjCopy = RelAccessHbc.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Configuration_Object_Copy", Handle);
            IObjectBase objInstance = null;

            // If the original has a configuration copy, the copy is the source for generation and
            // for the ID scan; otherwise the original is used directly.
            IObjectBase original = iRelOriginalObjCopy.Children(originalObject).FirstOrDefault() ?? originalObject;


            // Finds the lowest unused ID, starting at 1 and ignoring calls whose ID is 0. Example:
            // existing IDs 1, 2, 4 give 3. No existing calls give 1. IDs 1, 2, 3 give 4.
            ServiceID = 1;
            List<IObjectBase> serviceList = iRelOccurrenceInverse.Children(original).Where(o => !(iDatServiceID.GetValue(o) == 0)).ToList();
            serviceList = serviceList.OrderBy(getId).ToList();
            if (serviceList.Any())
            {
                foreach (IObjectBase service in serviceList)
                {
                    if (iDatServiceID.GetValue(service) != ServiceID)
                    {
                        break;
                    }
                    ServiceID++;
                }
            }


            // create destination types according to original object
            IGenerator<IObjectBase> ServiceCallGenerator = RelAccessHbc.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_SWModule_dsEcuService_FunctionCall", Handle, Flags);
            IGenerator<IObjectBase> OpcodeSequenceGenerator = RelAccessHbc.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_ACM_Opcode_Sequence", Handle, parentModule, Flags);


            try
            {
                // The branch is chosen by the type name of originalObject, while the generators
                // read values from original, which may be the configuration copy.
                switch (iDatEntityTypeName.GetValue(originalObject))
                {
                    case "torneTec_EIF_SWModule_dsEcuService_Function_void_void":
                        {
                            // The call and its opcode sequence are both generated before either is
                            // checked; the opcode is linked under the call only when both exist.
                            objInstance = ServiceCallGenerator.Generate(original);
                            // Without a parameter, the opcode sequence receives only the
                            // function's address.
                            IObjectBase opcode = OpcodeSequenceGenerator.Generate(iDatType.GetValue(original), new List<Object> { iDatAddress.GetValue(original) });

                            if (objInstance == null)
                            {
                                return new Result(false, "Not able to generate function call occurrence");
                            }

                            if (opcode == null)
                            {
                                return new Result(false, "Not able to generate function call opcode sequence");
                            }
                            iRelOpcodeSequence.Add(opcode, objInstance);
                            break;
                        }

                    case "torneTec_EIF_SWModule_dsEcuService_Function_void_UInt8":
                        {
                            byte uint8ServiceID = 0;
                            if (iDatIsFunctionCall.GetValue(obj))
                            {
                                // A moved call keeps its stored ID, cast to byte.
                                uint8ServiceID = (byte)iDatServiceID.GetValue(obj);
                            }
                            else
                            {
                                // A new call uses the computed ID capped at 255; for example, a
                                // computed 300 becomes 255.
                                uint8ServiceID = (ServiceID > byte.MaxValue) ? byte.MaxValue : (byte)ServiceID;
                            }

                            objInstance = ServiceCallGenerator.Generate(original, uint8ServiceID);
                            // The same ID is passed to both the call generator and the opcode
                            // after the address, so the two stay in step.
                            IObjectBase opcode = OpcodeSequenceGenerator.Generate(iDatType.GetValue(original), new List<Object> { iDatAddress.GetValue(original), uint8ServiceID });

                            if (objInstance == null)
                            {
                                return new Result(false, "Not able to generate function call occurrence");
                            }

                            if (opcode == null)
                            {
                                return new Result(false, "Not able to generate function call opcode sequence");
                            }
                            iRelOpcodeSequence.Add(opcode, objInstance);
                            break;
                        }
                    case "torneTec_EIF_SWModule_dsEcuService_Function_void_UInt16":
                        {
                            ushort uint16ServiceID = 0;
                            if (iDatIsFunctionCall.GetValue(obj))
                            {
                                // A moved call keeps its stored ID, cast to ushort.
                                uint16ServiceID = (ushort)iDatServiceID.GetValue(obj);
                            }
                            else
                            {
                                uint16ServiceID = (ServiceID > ushort.MaxValue) ? ushort.MaxValue : (ushort)ServiceID;
                            }

                            // Tests the computed ID and not the chosen one. When it exceeds 65535
                            // the method fails before anything is generated, even for a moved
                            // call.
                            if (ServiceID > ushort.MaxValue)
                            {
                                return new Result(false, "Service ID Out of range");
                            }
                            objInstance = ServiceCallGenerator.Generate(original, uint16ServiceID);
                            IObjectBase opcode = OpcodeSequenceGenerator.Generate(iDatType.GetValue(original), new List<Object> { iDatAddress.GetValue(original), uint16ServiceID });

                            if (objInstance == null)
                            {
                                return new Result(false, "Not able to generate function call occurrence");
                            }

                            if (opcode == null)
                            {
                                return new Result(false, "Not able to generate function call opcode sequence");
                            }
                            iRelOpcodeSequence.Add(opcode, objInstance);
                            break;
                        }
                    default:
                        {
                            // Any other function type has no generated call or opcode, so the
                            // original object itself is inserted.
                            objInstance = originalObject;
                            break;
                        }
                }

                // add new entity to address heriarchy
                IRelationAccessor iRelAddressableAdd = RelAccessKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Addressable");
                // The new instance is linked under the original's addressable, or under that
                // addressable's configuration copy if one exists; nothing is linked when the
                // original has no addressable.
                IObjectBase originalAddressable = iRelAddressableAdd.Children(originalObject).FirstOrDefault();
                if (originalAddressable != null)
                {
                    IObjectBase copyAddressable = iRelCopyConfig.Children(originalAddressable).FirstOrDefault();
                    if (copyAddressable != null)
                    {
                        iRelAddressableAdd.Add(copyAddressable, objInstance);
                    }
                    else
                    {
                        iRelAddressableAdd.Add(originalAddressable, objInstance);
                    }
                }

                // add new created entity at configred location
                if (swModuleOccurrenceAdd.Add(objInstance, parent, follower).Succeeded)
                {
                    // A move is carried out as add-then-delete: the old call's instance text is
                    // copied to the new object, and the old call is then removed from the parent.
                    if (iDatIsFunctionCall.GetValue(obj))
                    {
                        string instanceText = iDatServiceInstance.GetValue(obj);
                        iDatServiceInstance.SetValue(objInstance, instanceText);
                        iRelFunctionCallDelete.Remove(obj, parent);
                    }

                    // A "SetServiceName" value on the handle replaces the instance text with name
                    // + "SetServiceNamePos" + " (ID)". For example, "Svc", "_A" and ID 3 give
                    // "Svc_A (3)".
                    String instanceNameInternal = Handle.Get<String>("SetServiceName");
                    if (!String.IsNullOrEmpty(instanceNameInternal))
                    {
                        string instancePost = Handle.Get<String>("SetServiceNamePos");
                        iDatServiceInstance.SetValue(objInstance, instanceNameInternal + instancePost + " (" + iDatServiceID.GetValue(objInstance).ToString() + ")");
                    }
                    return Result.Success;
                }
                else
                {
                    // if the Add adds it but reports an issue, delete it
                    iRelFunctionCallDelete.Remove(objInstance, parent);
                    // The message depends on the static OccurrenceParser.OccErrorType. It is reset
                    // to NoError afterwards so that the next insert does not see a stale error.
                    IFMessages interfaceMes = Object.GetInterface<IFMessages>(Tool);
                    if (OccurrenceParser.ErrorTypes.MemoryOutOfRange == OccurrenceParser.OccErrorType)
                    {
                        interfaceMes.AddMessage(MessageType.Error, "ACM.ServiceCall", null, "The service function could not be added to the specified location because there is no more memory available.");
                    }
                    else
                    {
                        interfaceMes.AddMessage(MessageType.Error, "ACM.ServiceCall", null, "The service function could not be added to the specified location because the location is invalid.");
                    }
                    OccurrenceParser.OccErrorType = OccurrenceParser.ErrorTypes.NoError;
                    return new Result(false, "Could not add function at specified location");
                }
            }
            catch
            {
                // Catches exceptions from generation, linking and insertion. The instance is
                // removed only if one was assigned before the exception.
                if (objInstance != null)
                {
                    iRelFunctionCallDelete.Remove(objInstance, parent);
                }
                IFMessages interfaceMes = Object.GetInterface<IFMessages>(Tool);
                interfaceMes.AddMessage(MessageType.Error, "ACM.ServiceCall", null, "The service function could not be added to the specified location because of an unknown error.");
                OccurrenceParser.OccErrorType = OccurrenceParser.ErrorTypes.NoError;
                return new Result(false, "Could not add function at specified location");
            }
        }
       
        /// <summary>
        /// Tries every entity even after one fails. The result becomes Error whenever a single Add
        /// returns anything other than the Result.Success instance.
        /// </summary>
        public override IResult Add(System.Collections.Generic.IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower)
        {
            IResult result = Result.Success;

            foreach (IObjectBase entity in eN)
            {
                if (Result.Success != Add(entity, parent, follower))
                {
                    result = Result.Error;
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts only the three FunctionCall entity types. Every entity is checked, but the
        /// module is resolved from the first one alone.
        /// </summary>
        public override IResult CanRemove(System.Collections.Generic.IEnumerable<IObjectBase> eN, IObjectBase parent)
        {
            foreach (IObjectBase entity in eN)
            {
                if (!DeleteableEntityTypes.Contains(iDatEntityTypeName.GetValue(entity)))
                {
                    return new Result(false, "Cannot remove object because it is not a function call");
                }
            }
           
            IObjectBase parentModule = null;
            if (iDatIsFunctionCall.GetValue(eN.FirstOrDefault()))
            {
                parentModule = iDatParentSWModule.GetValue(eN.FirstOrDefault());
            }
            else
            {
                // No "SWModuleAdd" value is written here, so the lookup sees whatever value the
                // last CanAdd or Add stored in Flags.
                parentModule = DsEcuService.GetDSEcuServiceSWModule(Handle, eN.FirstOrDefault(), parent, Flags);
            }


            if (parentModule == null)
            {
                return new Result(false, "Error: SW Module currently not added to a Application");
            }
            return Result.Success;
        }



        /// <summary>
        /// Repeats the CanRemove checks and returns that result unchanged on failure. It then
        /// resolves the module again and forwards the removal of the whole batch to the module's
        /// occurrence adder.
        /// </summary>
        public override IResult Remove(System.Collections.Generic.IEnumerable<IObjectBase> eN, IObjectBase parent)
        {
            IResult query = this.CanRemove(eN, parent);
            if (!query.Succeeded)
            {
                return query;
            }


            IObjectBase parentModule = null;
            if (iDatIsFunctionCall.GetValue(eN.FirstOrDefault()))
            {
                parentModule = iDatParentSWModule.GetValue(eN.FirstOrDefault());
            }
            else
            {
                parentModule = DsEcuService.GetDSEcuServiceSWModule(Handle, eN.FirstOrDefault(), parent, Flags);
            }


            if (parentModule == null)
            {
                return new Result(false, "Error: SW Module currently not added to Application");
            }


            IRelationAccessor swModuleOccurrenceAdd = DsEcuService.GetOccurrenceAdder(Handle, parentModule, Flags);


            return swModuleOccurrenceAdd.Remove(eN, parent);
        }
    }
}
