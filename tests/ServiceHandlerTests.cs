/*
 * Drives the service-handler plug-in through relations and generators looked up by name on a
 * RobotArmProject, then checks the resulting occurrence order, relation children, operands,
 * service IDs and message texts. The helpers turn project state into ordered lists, so assertions
 * compare whole sequences. xUnit builds a new class instance per test, so each test gets a fresh
 * project. Messages come from the single ApplRoot that CreateObject keeps for its name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Example;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.EIF;
using torneTec.EIF.Servicehandler.ACM.dsEcuService.Generator;
using torneTec.EIF.Servicehandler.ACM.dsEcuService.Relation;
using torneTec.EIF.Tools;
using torneTec.EIF.Tools.Occurrence;
using TorneTec.Hbc.Data;
using Xunit;

// The plug-in keeps static state (the adder cache, the service ID, the parser's error state,
// the one application root), so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	/// <summary>The jobs of the plug-in, reached by name through the stand-in as the host reaches them.</summary>
	public class ServiceHandlerTests {
		/// <summary>
		/// A new project for every test, because xUnit constructs the class once per test method.
		/// </summary>
		private readonly RobotArmProject p = new RobotArmProject();

		/// <summary>
		/// Lists each occurrence under parent in order by its ServiceInstance, or by Name when that
		/// is null, so calls and plain occurrences appear side by side.
		/// </summary>
		private List<string> Instances(IObjectBase parent) {
			return p.Occurrences(parent).Select(o => p.Get<string>(o, "ServiceInstance") ?? p.Get<string>(o, "Name")).ToList();
		}

		/// <summary>
		/// Only the Loop occurrences flagged IsFunctionCall, in order; indexes into this list shift
		/// whenever a call is added or moved.
		/// </summary>
		private List<IObjectBase> Calls() {
			return p.Occurrences(p.Loop).Where(o => p.Get<bool>(o, "IsFunctionCall")).ToList();
		}

		/// <summary>
		/// Children of function under the inverse occurrence relation; tests use it to check
		/// whether a call is still linked to a function copy.
		/// </summary>
		private IEnumerable<IObjectBase> Holders(IObjectBase function) {
			return p.Relation("torneTec_EIF_SWModule_OccurrenceInverse").Children(function);
		}

		/// <summary>
		/// The stub hands back the same ApplRoot for this name each time, so messages from earlier
		/// steps are still in the list and only the newest is read.
		/// </summary>
		private static string LastMessage() {
			return object.CreateObject<ApplRoot>("torneTec.EIF.ApplRoot").Messages.Last();
		}

		/// <summary>
		/// Casts to the concrete Result to read Message; an IResult of another type would throw
		/// InvalidCastException.
		/// </summary>
		private static string Message(IResult result) {
			return ((Result)result).Message;
		}

		[Fact]
		public void ServiceCallInsertsANumberedCallBeforeTheFollower() {
			Assert.True(p.ServiceCall().Add(p.Service, p.Loop, p.ReadSensor).Succeeded);

			IObjectBase call = p.Occurrences(p.Loop)[0];
			Assert.Equal(new[] { "dsEcu_Service", "read_sensor", "drive_motor" }, Instances(p.Loop));
			Assert.Equal("torneTec_EIF_SWModule_dsEcuService_FunctionCall_void_UInt8", p.Get<string>(call, "EntityTypeName"));
			// The first call in a loop with no calls gets ID 1, the lowest free one.
			Assert.Equal(1u, p.Get<uint>(call, "ServiceID"));
			// The second operand is the service ID as a byte, matching the UInt8 call type.
			Assert.Equal(new object[] { 0x4000UL, (byte)1 }, p.Operands(call));
			Assert.Equal(p.ServiceCopyNode, p.Relation("torneTec_EIF_Addressable").Children(call).Single());

			// Each project's export gets the updater once, also a second project in the same process.
			RobotArmProject other = new RobotArmProject();
			// A null follower appends the call at the end of Loop.
			other.ServiceCall().Add(other.Service, other.Loop, null);
			p.ServiceCall().Add(p.Service, p.Loop, null);
			// After two more Adds on p there is still one Processors entry, so the updater is
			// registered once per project, not once per call.
			Assert.Equal(new[] { "torneTec_EIF_Servicehandler_ACM_dsEcuService_Updater" }, p.Get<IList<string>>(p.Base, "Processors"));
			Assert.Equal(new[] { "torneTec_EIF_Servicehandler_ACM_dsEcuService_Updater" }, other.Get<IList<string>>(other.Base, "Processors"));
		}

		[Fact]
		public void ServiceCallMovesACallWithItsIdAndText() {
			IRelationAccessor serviceCall = p.ServiceCall();
			serviceCall.Add(p.Service, p.Loop, p.ReadSensor);
			serviceCall.Add(p.Service, p.Loop, p.DriveMotor);
			IObjectBase first = Calls()[0];
			p.Set(first, "ServiceInstance", "first");

			// Passing an existing call moves it; with a null follower it goes to the end and keeps
			// its ID 1 and its ServiceInstance text.
			Assert.True(serviceCall.Add(first, p.Loop, null).Succeeded);

			Assert.Equal(new[] { "read_sensor", "dsEcu_Service", "drive_motor", "first" }, Instances(p.Loop));
			Assert.Equal(1u, p.Get<uint>(Calls().Last(), "ServiceID"));
			Assert.DoesNotContain(first, Holders(p.ServiceCopy));
		}

		[Fact]
		public void ServiceCallRemovesACall() {
			IRelationAccessor serviceCall = p.ServiceCall();
			serviceCall.Add(p.Service, p.Loop, null);
			IObjectBase call = Calls().Single();

			// CanRemove is asked first, as the host would; Remove then also unlinks the call from
			// the function copy.
			Assert.True(serviceCall.CanRemove(new[] { call }, p.Loop).Succeeded);
			Assert.True(serviceCall.Remove(new[] { call }, p.Loop).Succeeded);

			Assert.Empty(Calls());
			Assert.DoesNotContain(call, Holders(p.ServiceCopy));
		}

		[Fact]
		public void ServiceCallInvertedGivesTheModuleAndTheCallsOfAFunction() {
			p.ServiceCall().Add(p.Service, p.Loop, null);

			IRelationAccessor inverted = p.Relation("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall_Inverted", p.Handle);

			// The module copy comes first, followed by the calls.
			Assert.Equal(new[] { p.LibCopy, Calls().Single() }, inverted.Children(p.ServiceCopy));
		}

		[Fact]
		public void UpdaterWritesTheServiceIdsIntoTheOpcodes() {
			IRelationAccessor serviceCall = p.ServiceCall();
			serviceCall.Add(p.Service, p.Loop, null);
			serviceCall.Add(p.IntService, p.Loop, null);
			IObjectBase uint8Call = Calls()[0], uint16Call = Calls()[1];
			// 0x1A3 does not fit a byte, so the updater writes only its low byte 0xA3 for the
			// UInt8 call.
			p.Set(uint8Call, "ServiceID", 0x1A3u);

			p.Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Servicehandler_ACM_dsEcuService_Updater", p.Handle, p.Flags).Generate();
			Assert.Equal((byte)0xA3, p.Operands(uint8Call)[1]);

			// Built from a script with the Handle and the Flags only.
			p.Set(uint16Call, "ServiceID", 0x12345u);
			// 0x12345 cut to 16 bits gives 0x2345 for the UInt16 call.
			new OccurrenceUpdaterGenerator(new ArrayList { p.Handle, p.Flags }).Generate();
			Assert.Equal((ushort)0x2345, p.Operands(uint16Call)[1]);
		}

		[Fact]
		public void FunctionCallsInsertChildrenAreTheAddOnModules() {
			Assert.Equal(new[] { p.LibCopy }, p.FunctionCallsInsert().Children(p.App));
		}

		[Fact]
		public void FunctionCallsInsertWrapsAnOccurrenceWithStartAndEndCalls() {
			// ReadSensor gets a Start call before it and an End call after it, with IDs 1 and 2 in
			// order.
			Assert.True(p.FunctionCallsInsert().Add(p.ReadSensor, p.App, p.LibCopy).Succeeded);

			Assert.Equal(new[] { "read_sensor_Start (1)", "read_sensor", "read_sensor_End (2)", "drive_motor" }, Instances(p.Loop));
			Assert.Equal(new uint[] { 1, 2 }, Calls().Select(c => p.Get<uint>(c, "ServiceID")));
		}

		[Fact]
		public void DeleteInvertedRelationsDeleteAFunctionCallAndAFunction() {
			p.ServiceCall().Add(p.Service, p.Loop, null);
			IObjectBase call = Calls().Single();

			// The inverted delete relations take the parent first and the child second.
			p.Relation("torneTec_EIF_Servicehandler_ACM_dsEcu_FunctionCall_Delete_Inverted", p.Handle).Remove(p.Loop, call);
			Assert.Empty(Calls());
			Assert.DoesNotContain(call, Holders(p.ServiceCopy));

			p.Relation("torneTec_EIF_Servicehandler_ACM_dsEcu_Function_Delete_Inverted", p.Handle).Remove(p.LibCopy, p.IntServiceCopy);
			Assert.Equal(new[] { p.ServiceCopy, p.InitCopy }, p.Occurrences(p.LibCopy));
		}

		[Fact]
		public void ServiceIdIsTheFirstFreeOne() {
			IRelationAccessor serviceCall = p.ServiceCall();
			for (int i = 0; i < 3; i++) {
				serviceCall.Add(p.Service, p.Loop, null);
			}
			// IDs are now 1, 2, 4, so the next call fills the gap with 3 instead of taking 5.
			p.Set(Calls()[2], "ServiceID", 4u);
			serviceCall.Add(p.Service, p.Loop, null);
			Assert.Equal(3u, p.Get<uint>(Calls()[3], "ServiceID"));

			// A call with ID 0 takes no slot.
			uint[] ids = { 2, 3, 0, 0 };
			// IDs become 2, 3, 0, 0; the zeros are skipped, so 1 is the first free ID.
			for (int i = 0; i < ids.Length; i++) {
				p.Set(Calls()[i], "ServiceID", ids[i]);
			}
			serviceCall.Add(p.Service, p.Loop, null);
			Assert.Equal(1u, p.Get<uint>(Calls()[4], "ServiceID"));
		}

		[Fact]
		public void InsertPositionChoosesTheStartOrTheEndCall() {
			IRelationAccessor insert = p.FunctionCallsInsert();
			// "above" gives only the Start call and "BELOW" only the End call, and IDs still run
			// in sequence, so the case of the value makes no difference here.
			p.Handle.Add("InsertPosition", "above");
			insert.Add(p.ReadSensor, p.App, p.LibCopy);
			p.Handle.Add("InsertPosition", "BELOW");
			insert.Add(p.DriveMotor, p.App, p.LibCopy);

			Assert.Equal(new[] { "read_sensor_Start (1)", "read_sensor", "drive_motor", "drive_motor_End (2)" }, Instances(p.Loop));
		}

		[Fact]
		public void ServiceCallRefusesWrongParentsModulesAndRemovals() {
			IRelationAccessor serviceCall = p.ServiceCall();

			// A null parent and the Control parent are refused with different texts, compared
			// verbatim.
			Assert.Equal("Element is limited to be inserted beyound a existing function only", Message(serviceCall.CanAdd(p.Service, null, null)));
			Assert.Equal("Element is limited to be inserted beyound occurrences only", Message(serviceCall.CanAdd(p.Service, p.Control, null)));
			Assert.Equal("Cannot remove object because it is not a function call", Message(serviceCall.CanRemove(new[] { p.ReadSensor }, p.Loop)));

			// Once Service is no longer in the library's SWModule relation, CanAdd refuses even
			// with a valid follower.
			p.Relation("torneTec_EIF_SWModule").Remove(p.Lib, p.Service);
			Assert.Equal("Error: SW Module currently not added to Application", Message(serviceCall.CanAdd(p.Service, p.Loop, p.ReadSensor)));
		}

		[Fact]
		public void FunctionCallsInsertRefusesOtherEntitiesAndFollowers() {
			IRelationAccessor insert = p.FunctionCallsInsert();

			// Control is refused as an entity, and a follower that is not the module copy is
			// refused as an operation.
			Assert.Equal("Entity is not supported.", Message(insert.CanAdd(p.Control, p.App, p.LibCopy)));
			Assert.Equal("Operation is not supported", Message(insert.CanAdd(p.ReadSensor, p.App, p.DriveMotor)));
			p.Set(p.ReadSensor, "IsCondIf", true);
			// Once ReadSensor is a conditional if it is refused, and Add fails as well.
			Assert.Equal("Entity is not supported", Message(insert.CanAdd(p.ReadSensor, p.App, p.LibCopy)));
			Assert.False(insert.Add(p.ReadSensor, p.App, p.LibCopy).Succeeded);
		}

		[Fact]
		public void ServiceCallAddReportsWhatFailed() {
			IRelationAccessor serviceCall = p.ServiceCall();

			// A location that the occurrence adder refuses: the new call is deleted again.
			Assert.False(serviceCall.Add(p.Service, p.Loop, p.Control).Succeeded);
			// The refused call was deleted, so the function copy is held only by the module copy
			// again.
			Assert.EndsWith("because the location is invalid.", LastMessage());
			Assert.Equal(new[] { p.LibCopy }, Holders(p.ServiceCopy));

			OccurrenceParser.OccErrorType = OccurrenceParser.ErrorTypes.MemoryOutOfRange;
			Assert.False(serviceCall.Add(p.Service, p.Loop, p.Control).Succeeded);
			Assert.EndsWith("because there is no more memory available.", LastMessage());
			Assert.Equal(OccurrenceParser.ErrorTypes.NoError, OccurrenceParser.OccErrorType);

			// An existing call whose function has no original any more is removed.
			serviceCall.Add(p.Service, p.Loop, null);
			IObjectBase call = Calls().Single();
			// Cutting the copy's link to its original orphans the existing call.
			p.Relation("torneTec_EIF_CopyConfig").Remove(p.ServiceCopy, p.Service);
			// The cast lets the call's result Message be read, and the orphaned call is deleted.
			Assert.Equal("Original Object was not found", Message(((ServiceCall)serviceCall).Add(call, p.Loop, null)));
			Assert.Empty(Calls());
		}
	}
}
