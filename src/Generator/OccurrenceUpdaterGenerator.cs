using System;
using System.Collections;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using torneTec.EIF.Tools;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using TorneTec.Hbc.Data.Helpers.Misc;

#line 1 "Templates/torneTec_EIF_Datahandler_Parser_OccurrenceHandler_Generator.tt"
namespace torneTec.EIF.Servicehandler.ACM.dsEcuService.Generator {

/// <summary>
///  service call ordering for ACM dsEcuService datahandler of application torneTec_EIF_ServiceHandler_ACM_dsEcuService_version_1.0.0.
/// </summary>
public class OccurrenceUpdaterGenerator : GeneratorBase<IObjectBase>
{
    //------- INITIALIZATION ---------//

	/// <summary>
	/// stores all possible parameter sets for the OccurrenceUpdaterGenerator
	/// (have to be sorted in decreasing order starting with the longest list / highest number of parameters)
	/// </summary>
	private static Type[][] ParameterSets = new Type[][] {
		new Type[] { //ParameterSet 0
                typeof(Container),
                typeof(Container),            
		}
	};
	
    	private static Type[][] Usages = new Type[][] {
        	new Type[] { //Connection 0	
		}
    	};

    //-------- PRIVATE MEMBERS -------//
    /// <summary>
    /// Holds the Access for the Database given by dbname
    /// </summary>
    private Access dataKernel;
    private Access dataManagement;

    /// <summary>
    /// Local EntryPointParameters
    /// </summary>
    private Container Handle;
    private Container Flags;    
    	
    /// <summary>
    /// Private IAccessor members
    /// </summary>
    private IGenerator<IObjectBase> iGenOccurrenceUpdater;

    private IRelationAccessor iRelOccurrences;
    
    private IDataAccessor<uint> iDatServiceID;

    private IRelationAccessor iRelApplication;
    
    private IRelationAccessor iRelApplicationInverse;

    private IRelationAccessor iRelSWModule;
    
    private IRelationAccessor iRelSWModuleInverse;

    private IRelationAccessor iRelOccurrence;
    
    private IRelationAccessor iRelOccurrenceInverse;
    
    /// <summary>
    /// Constructor to be called directly from script generator
    /// </summary>    
    public OccurrenceUpdaterGenerator(IList args)
    {
        InitializeParam(args);
    }
    
    public void InitializeParam(IList args)
    {
        // A negative index means no parameter set matched the argument types, so construction
        // fails instead of leaving Handle and Flags unset.
        int selected = args.CheckArgumentSchema(ParameterSets);

        if (0 > selected)
            throw new NotSupportedException();

        // Only set 0 exists today; a new set needs its own case or its accessors stay null.
        switch (selected)
        {
            case 0:
                Handle = (Container) args[0];
                Flags = (Container) args[1];
                InitAccessors();
                break;
        }
    }

    /// <summary>
    /// Constructor to be called while generating 
    /// </summary>
    public OccurrenceUpdaterGenerator(IInitializationInfo initInfo, IList args)
    {
        // These must be assigned before InitializeParam, which fetches accessors through both. The
        // single-argument constructor leaves them unset, so InitAccessors takes them from the Handle.
        this.dataKernel = initInfo.BaseAccess;
        this.dataManagement = initInfo.Access;

        InitializeParam(args);
    }

    /// <summary>
    /// Fetches database accessors via unique name and stores them in IAccessor members.
    /// Constant parameters are given below.
    /// </summary>
    private void InitAccessors()
    {
        // The handles must be registered before any accessor is fetched, because the generator and
        // relation lookups receive Handle and read them from it.
        this.dataManagement = this.dataManagement ?? Handle.Get<Access>();
        this.dataKernel = this.dataKernel ?? Handle.Get<Access>("DataKernel");
        Handle.Add(typeof(Access), this.dataManagement);
        Handle.Add("DataKernel", typeof(Access), this.dataKernel);
        
        this.iGenOccurrenceUpdater = this.dataManagement.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater", Handle, Flags);
        
        // fetch relation accessors:       
         this.iRelApplication = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Application", Handle);
         
         this.iRelApplicationInverse = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_ApplicationInverse");

         this.iRelSWModule = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule", Handle);
         
         this.iRelSWModuleInverse = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_SWModuleInverse");

         this.iRelOccurrence = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule_Occurrence", Handle);
         
         this.iRelOccurrenceInverse = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule_OccurrenceInverse");
         
         // The chain walks application, software module, occurrence and back through the
         // occurrence inverse, and the restriction keeps only the two function call entity types
         // handled in the generation loop.
         this.iRelOccurrences = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Restricted", Handle, dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", Handle, new IRelationAccessor[] { iRelApplication, iRelSWModule, iRelOccurrence, iRelOccurrenceInverse }), new string[] { "torneTec_EIF_SWModule_dsEcuService_FunctionCall_void_UInt8", "torneTec_EIF_SWModule_dsEcuService_FunctionCall_void_UInt16" });

        // fetch data accessors:
         this.iDatServiceID = dataManagement.DataAspect.GetDataAccessor<uint>("ServiceID");
    }

    //-------- GENERATE ---------//
public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args) {

    #line 52 "Templates/torneTec_EIF_Datahandler_Parser_OccurrenceHandler_Generator.tt"
 
    #line default
    #line hidden


	//--- EntityTypeName
	var iDatEntityTypeName = dataManagement.DataAspect.GetDataAccessor<string>("EntityTypeName");
	
	// The same sequence is iterated here and returned to the caller, so it may be enumerated
	// twice.
	var topNodes = iRelOccurrences.TopNodes;

	//--- OccurrenceTypeName
	byte uint8ServiceID;
	ushort uint16ServiceID;
	

	foreach(var child in topNodes) {
			// Types outside the two handled names fall through to default and are returned without
			// being updated.
			switch(iDatEntityTypeName.GetValue(child)) {
			
					case "torneTec_EIF_SWModule_dsEcuService_FunctionCall_void_UInt8":
						// The 32-bit ServiceID is cast unchecked to byte, so only its low 8 bits
						// reach the updater; a value of 0x1A3 arrives as 0xA3.
						uint8ServiceID = (byte)iDatServiceID.GetValue(child);
					
					       iGenOccurrenceUpdater.Generate(child, new object[] { uint8ServiceID });
						
						break;
					case "torneTec_EIF_SWModule_dsEcuService_FunctionCall_void_UInt16":
						// Unchecked cast keeps the low 16 bits; a ServiceID of 0x12345 is passed
						// on as 0x2345. The argument is boxed as ushort, so the updater sees a
						// different runtime type than in the UInt8 case.
						uint16ServiceID = (ushort)iDatServiceID.GetValue(child);
					
					       iGenOccurrenceUpdater.Generate(child, new object[] { uint16ServiceID });
						
						break;
					default:
						// do nothing - no kind for this OccurrenceTypeName currently supported for purposed traceabiility implementation
						break;
			}
	}
    #line 52 "Templates/torneTec_EIF_Datahandler_Parser_OccurrenceHandler_Generator.tt"
 
    #line default
    #line hidden
 // All visited calls are returned, including any that matched no case.
 return topNodes; }

//-------- MISC ---------//	
	public override string ToString() {
	    // Matches the unique name under which the nested updater generator is fetched.
	    return "torneTec_EIF_Datahandler_OccurrenceParser_OccurrenceUpdater";
	}
	
}

}
#line default
#line hidden
