// The host's part: loads the plug-in into the stand-in, builds the robot-arm project and calls each
// job of the plug-in by its name, printing what it gave in and what came back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Example;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.EIF;
using torneTec.EIF.Servicehandler.ACM.dsEcuService.Generator;
using torneTec.EIF.Tools;
using TorneTec.Hbc.Data;

RobotArmProject p = new RobotArmProject();
// insert gets the Handle alone, serviceCall the Handle and the Flags.
IRelationAccessor insert = p.FunctionCallsInsert();
IRelationAccessor serviceCall = p.ServiceCall();

Console.WriteLine("1. FunctionCalls_Insert, Children of RobotArm: " + Names(insert.Children(p.App)));
// The three-argument Add takes object, parent and follower: read_sensor under RobotArm, with the
// dsEcu copy as follower.
Show("2. FunctionCalls_Insert, Add read_sensor before the dsEcu copy", insert.Add(p.ReadSensor, p.App, p.LibCopy));
List();
// The project built RobotArm's modules as Control, then the dsEcu copy, and Processors as empty,
// so any difference shows what the steps above changed.
Console.WriteLine("   RobotArm's modules: " + Names(p.Relation("torneTec_EIF_SWModule").Children(p.App))
	+ "; base's Processors: " + string.Join(", ", p.Get<IList<string>>(p.Base, "Processors")));
// Added to the same Handle the accessors were given, and removed again after step 3.
p.Handle.Add("InsertPosition", "Above");
Show("3. The same with InsertPosition Above, for drive_motor", insert.Add(p.DriveMotor, p.App, p.LibCopy));
List();
p.Handle.Remove("InsertPosition");
Show("4. The same with a follower that is no module (CanAdd)", insert.CanAdd(p.ReadSensor, p.App, p.DriveMotor));

// The library function itself, not its copy, is offered under control_loop before drive_motor.
Show("5. ServiceCall, Add dsEcuInt_Service before drive_motor", serviceCall.Add(p.IntService, p.Loop, p.DriveMotor));
Show("   Add dsEcu_Init at the end", serviceCall.Add(p.Init, p.Loop, null));
Show("   CanAdd dsEcu_Init with a null parent", serviceCall.CanAdd(p.Init, null, null));
List();
// Call throws unless some occurrence under control_loop has this ServiceInstance.
Show("6. ServiceCall, move read_sensor_End (2) to the end", serviceCall.Add(Call("read_sensor_End (2)"), p.Loop, null));
List();
Show("7. ServiceCall, CanRemove read_sensor", serviceCall.CanRemove(new[] { p.ReadSensor }, p.Loop));
Show("   Remove drive_motor_Start (3)", serviceCall.Remove(new[] { Call("drive_motor_Start (3)") }, p.Loop));
Show("   Add dsEcu_Service before drive_motor", serviceCall.Add(p.Service, p.Loop, p.DriveMotor));
List();
// Control is listed under control_loop in the module relation, not among its occurrences.
Show("8. ServiceCall, Add dsEcu_Service before Control, which is not in control_loop", serviceCall.Add(p.Service, p.Loop, p.Control));
Console.WriteLine("   message window: " + object.CreateObject<ApplRoot>("torneTec.EIF.ApplRoot").Messages.Last());
List();

IRelationAccessor inverted = p.Relation("torneTec_EIF_Servicehandler_ACM_dsEcuService_ServiceCall_Inverted", p.Handle);
Console.WriteLine("9. ServiceCall_Inverted, Children of the dsEcu_Service copy: " + Names(inverted.Children(p.ServiceCopy)));

// 0x1A3u is a uint, the type List reads ServiceID with; 0x1A3 is 419, more than a byte holds.
IObjectBase start = Call("read_sensor_Start (1)");
p.Set(start, "ServiceID", 0x1A3u);
// Only names added to Processors since the project set it up empty run here, each given the Handle
// and the Flags.
foreach (string processor in p.Get<IList<string>>(p.Base, "Processors")) {
	p.Access.DataAspect.GetGenerator<IObjectBase>(processor, p.Handle, p.Flags).Generate();
}
Console.WriteLine("10. Export with read_sensor_Start's ServiceID 0x1A3, its opcode operands: " + Operands(start));
p.Set(start, "ServiceID", 0x05u);
new OccurrenceUpdaterGenerator(new ArrayList { p.Handle, p.Flags }).Generate();
Console.WriteLine("    From a script with the ServiceID 0x05, its opcode operands: " + Operands(start));

// Single throws unless exactly one occurrence under control_loop is named dsEcu_Init.
IObjectBase initCall = p.Occurrences(p.Loop).Single(o => p.Get<string>(o, "Name") == "dsEcu_Init");
// The one-object Remove takes the object, then the parent: control_loop under the dsEcu_Init call.
Show("11. FunctionCall_Delete_Inverted, Remove control_loop under the dsEcu_Init call",
	p.Relation("torneTec_EIF_Servicehandler_ACM_dsEcu_FunctionCall_Delete_Inverted", p.Handle).Remove(p.Loop, initCall));
List();
Show("    Function_Delete_Inverted, Remove the dsEcu copy under the dsEcuInt_Service copy",
	p.Relation("torneTec_EIF_Servicehandler_ACM_dsEcu_Function_Delete_Inverted", p.Handle).Remove(p.LibCopy, p.IntServiceCopy));
Console.WriteLine("    the dsEcu copy holds: " + Names(p.Occurrences(p.LibCopy)));
return 0;

IObjectBase Call(string instance) {
	return p.Occurrences(p.Loop).First(o => p.Get<string>(o, "ServiceInstance") == instance);
}

string Names(IEnumerable<IObjectBase> objects) {
	return string.Join(", ", objects.Select(o => p.Get<string>(o, "ServiceInstance") ?? p.Get<string>(o, "Name")));
}

// Uppercase hex joined by spaces: operands 0x4000 and 0x1A3 print as "0x4000 0x1A3".
string Operands(IObjectBase call) {
	return string.Join(" ", p.Operands(call).Select(x => $"0x{x:X}"));
}

void Show(string given, IResult result) {
	// Only a Result carries a message; a refused one with message m prints "given: refused (m)".
	string message = (result as Result)?.Message;
	Console.WriteLine(given + ": " + (result.Succeeded ? "done" : "refused") + (message == null ? "" : " (" + message + ")"));
}

void List() {
	Console.WriteLine("   control_loop:");
	foreach (IObjectBase o in p.Occurrences(p.Loop)) {
		// Operands throws unless the object has exactly one opcode sequence, so it is asked only
		// for function calls.
		Console.WriteLine("     " + p.Get<string>(o, "Name") + (!p.Get<bool>(o, "IsFunctionCall") ? ""
			: $" [{p.Get<string>(o, "ServiceInstance")}] ServiceID {p.Get<uint>(o, "ServiceID")}, opcode operands {Operands(o)}"));
	}
}
