/*
 * Builds a small ECU project in the data store and gives the host program its objects and helpers
 * for relations and named values. The constructor loads the plug-in before it asks for any
 * relation, so names the plug-in serves reach its providers. It then links RobotArm, the Control
 * module, the control_loop occurrence with read_sensor and drive_motor, and the dsEcu library
 * module with its configured copy. It adds three service functions with copies and addressable
 * nodes, and the export object base. Get and Set read and write named values through data
 * accessors.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.EIF.Servicehandler.ACM.dsEcuService.Relation;
using TorneTec.Hbc.Data;

namespace Example {
	/// <summary>
	/// The host's part: the stand-in's access with the plug-in loaded, and a small robot-arm ECU
	/// project in it.
	/// </summary>
	public class RobotArmProject {
		public readonly Access Access = new Access();
		public readonly Container Handle = new Container("Handle", "Handle of the host's data management");
		public readonly Container Flags = new Container("Flags", "Flags of the host");

		public readonly IObjectBase App, Control, Loop, ReadSensor, DriveMotor, Lib, LibCopy, Base;
		public readonly IObjectBase Service, ServiceCopy, ServiceCopyNode, IntService, IntServiceCopy, Init, InitCopy;

		public RobotArmProject() {
			Access.DataAspect.Load(typeof(Relations).Assembly);
			// The handle holds the access both under its type and under the name DataKernel, so
			// code can look it up either way.
			Handle.Add(typeof(Access), Access);
			Handle.Add("DataKernel", typeof(Access), Access);

			IRelationAccessor occurrences = Relation("torneTec_EIF_SWModule_Occurrence");
			IRelationAccessor modules = Relation("torneTec_EIF_SWModule");
			IRelationAccessor applications = Relation("torneTec_EIF_Application");

			App = New("torneTec_EIF_Application", "RobotArm");
			applications.Add(App, null);
			Control = New("torneTec_EIF_SWModule", "Control");
			Loop = New("torneTec_EIF_SWModule_Occurrence", "control_loop");
			occurrences.Add(Loop, null);
			ReadSensor = New("torneTec_EIF_SWModule_Occurrence", "read_sensor");
			DriveMotor = New("torneTec_EIF_SWModule_Occurrence", "drive_motor");
			// With no follower both go to the end under control_loop, read_sensor first.
			occurrences.Add(new[] { ReadSensor, DriveMotor }, Loop, null);
			// The two-argument Add takes the child, then the parent: Control is listed under
			// control_loop here, and RobotArm under Control and under control_loop next.
			modules.Add(Control, Loop);
			applications.Add(App, Control);
			applications.Add(App, Loop);

			// The library module and the project's configured copy of it, which the application lists.
			Lib = New("torneTec_EIF_SWModule", "dsEcu");
			LibCopy = New("torneTec_EIF_SWModule", "dsEcu");
			Set(Lib, "IsAddOnCode", true);
			Set(LibCopy, "IsAddOnCode", true);
			// CopyConfig lists each copy under its original.
			Relation("torneTec_EIF_CopyConfig").Add(LibCopy, Lib);
			// RobotArm's modules become Control, then the dsEcu copy.
			modules.Add(new[] { Control, LibCopy }, App, null);
			// Function links each function under Lib and each copy under LibCopy, so both must be
			// set before this.
			Service = Function("dsEcu_Service", "void_UInt8", 0x4000, out ServiceCopy, out ServiceCopyNode);
			IntService = Function("dsEcuInt_Service", "void_UInt16", 0x4010, out IntServiceCopy, out _);
			Init = Function("dsEcu_Init", "void_void", 0x4020, out InitCopy, out _);

			Base = New("torneTec_EIF_Export", "base");
			Relation("torneTec_EIF_Exporter").Add(Base, null);
			// Processors starts as an empty list, which the host program reads and runs.
			Set<IList<string>>(Base, "Processors", new List<string>());
		}

		public IRelationAccessor Relation(string name, params object[] args) {
			return Access.DataAspect.GetRelationAccessor(name, args);
		}

		public IRelationAccessor ServiceCall() {
			return Relation("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall", Handle, Flags);
		}

		public IRelationAccessor FunctionCallsInsert() {
			return Relation("torneTec_EIF_Servicehandler_ACM_dsEcu_FunctionCalls_Insert", Handle);
		}

		public T Get<T>(IObjectBase obj, string name) {
			return Access.DataAspect.GetDataAccessor<T>(name).GetValue(obj);
		}

		public void Set<T>(IObjectBase obj, string name, T value) {
			Access.DataAspect.GetDataAccessor<T>(name).SetValue(obj, value);
		}

		/// <summary>
		/// A list copy of the children, so callers can walk it while the relation changes.
		/// </summary>
		public List<IObjectBase> Occurrences(IObjectBase parent) {
			return Relation("torneTec_EIF_SWModule_Occurrence").Children(parent).ToList();
		}

		/// <summary>The operands of the call's opcode sequence: the address, then the service ID where there is one.</summary>
		public IList<object> Operands(IObjectBase call) {
			// Single throws unless the call has exactly one opcode sequence.
			return Get<IList<object>>(Relation("torneTec_EIF_Datahandler_Opcode_Sequence").Children(call).Single(), "Operands");
		}

		private IObjectBase New(string entityTypeName, string name) {
			return Access.DataAspect.CreateObject(entityTypeName, name);
		}

		/// <summary>A dsEcu service function of the library with its addressable node, and their copies in the library's copy.</summary>
		private IObjectBase Function(string name, string kind, ulong address, out IObjectBase copy, out IObjectBase copyNode) {
			IRelationAccessor copies = Relation("torneTec_EIF_CopyConfig");
			IRelationAccessor addressable = Relation("torneTec_EIF_Addressable");
			IObjectBase function = New("torneTec_EIF_SWModule_dsEcuService_Function_" + kind, name);
			copy = New("torneTec_EIF_SWModule_dsEcuService_Function_" + kind, name);
			IObjectBase node = New("torneTec_EIF_AddressableNode", name);
			copyNode = New("torneTec_EIF_AddressableNode", name);
			// Type and Address go on the function and its copy only, not on the nodes.
			foreach (IObjectBase f in new[] { function, copy }) {
				Set(f, "Type", kind);
				// Address is stored as a ulong, the type of the address parameter.
				Set(f, "Address", address);
			}
			// Function under Lib and copy under LibCopy as occurrences; Lib under the function in
			// the module relation, as Control under control_loop; each copy under its original and
			// each node under its function.
			Relation("torneTec_EIF_SWModule_Occurrence").Add(function, Lib);
			Relation("torneTec_EIF_SWModule_Occurrence").Add(copy, LibCopy);
			Relation("torneTec_EIF_SWModule").Add(Lib, function);
			copies.Add(copy, function);
			copies.Add(copyNode, node);
			addressable.Add(node, function);
			addressable.Add(copyNode, copy);
			return function;
		}
	}
}
