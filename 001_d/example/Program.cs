// The library's example: opens the stand-in mouse (0x8071 lighting, or 0x8070 when started with
// "8070") the way device discovery opens an interface, and prints what each feature call returns.
using System;
using System.Collections.Generic;
using System.Linq;
using garlanix.hidppio;
using StandIn;

// Any argument equal to "8070", in any position, selects lighting feature 0x8070; every other run
// uses 0x8071.
int lightingFeature = args.Contains("8070") ? 0x8070 : 0x8071;
var mouse = new HidppMouse(lightingFeature);
// Open returns a sequence of devices, and Single throws unless it holds exactly one, so a run that
// finds none or several stops here.
var device = (await HidppDevice.Open(mouse, "stand-in mouse", HidppMouse.ModelId)).Single();

Console.WriteLine($"Protocol version: {await device.ProtocolVersion}");
Console.WriteLine($"Type: {device.DeviceType}");
Console.WriteLine($"Name: {await device.GetFeature<Feature0005>().GetDeviceName()}");
// Feature0003 shifts the six model-id bytes into the top of the long, so the last four of these 16
// hex digits are always zero.
Console.WriteLine($"Model id: 0x{(await device.GetFeature<Feature0003>().GetDeviceInfo()).model_id:X16}");
Feature[] features = { device.GetFeature<Feature0003>(), device.GetFeature<Feature0005>(), device.GetFeature<Feature1004>(), device.GetFeature<Feature2201>(), device.GetFeature<Feature8070>(), device.GetFeature<Feature8071>(), device.GetFeature<Feature8100>() };
// GetFeature can give null, as this filter and the null checks further down allow for, so only the
// non-null features are listed.
foreach (var feature in features.Where(f => f != null))
{
    Console.WriteLine($"Feature 0x{feature.Descr.id:X4} at index {feature.Descr.index}, options {feature.Descr.Options}");
}

var onboard = device.GetFeature<Feature8100>();
var info = await onboard.GetOnboardProfilesInfo();
Console.WriteLine($"Onboard profiles: {info.profile_count} profiles, {info.profile_count_oob} out-of-box, {info.button_count} buttons, {info.sector_count} sectors of {info.sector_size} bytes");
// The directory ends at the first sector word 0xFFFF, so the loop below reads only listed
// profiles, each as one CRC-checked sector read.
var directory = (await onboard.ReadProfileDirectory()).values;
Console.WriteLine("Directory: " + string.Join(", ", directory.Select(e => $"sector {e.sector} {(e.enabled ? "enabled" : "disabled")}")));
foreach (var entry in directory)
{
    var profile = await onboard.ReadProfile(entry.sector);
    Console.WriteLine($"Profile {entry.sector} \"{profile.name}\": {profile.report_rate} Hz, DPIs {string.Join("/", profile.dpis)} (default {profile.default_dpi_index}, shift {profile.shift_dpi_index})");
    // A decoded profile always carries all 16 button slots; Take keeps the first button_count from
    // the info read above, which are the ones the device uses.
    Console.WriteLine("  Buttons: " + string.Join("; ", profile.buttons.Take(info.button_count).Select(Describe)));
}
Console.WriteLine($"Onboard mode: {await onboard.GetOnboardMode()}, active profile: sector {await onboard.GetActiveProfile()}");

var dpi = device.GetFeature<Feature2201>();
var resolution = await dpi.GetSensorDPI(0);
Console.WriteLine($"DPI: {resolution.dpi} (default {resolution.default_dpi})");
// A range whose start equals its end is a single DPI value and prints alone; any other range
// prints as start..end with its step.
Console.WriteLine("DPI ranges: " + string.Join(", ", (await dpi.GetSensorDPIList(0)).values.Select(r => r.start == r.end ? $"{r.start}" : $"{r.start}..{r.end} step {r.step}")));

var rgb = device.GetFeature<Feature8071>();
if (rgb != null)
{
    var rgbInfo = await rgb.GetDeviceInfo();
    // Each cluster costs one request, and each of its effects costs one more.
    for (int cluster = 0; cluster < rgbInfo.rgb_cluster_count; cluster++)
    {
        var clusterInfo = await rgb.GetRGBClusterInfo(cluster);
        var effects = new List<Feature8071.EFFECT_ID>();
        for (int effect = 0; effect < clusterInfo.effects_number; effect++)
        {
            effects.Add((await rgb.GetEffectInfo(cluster, effect)).effect_id);
        }
        Console.WriteLine($"RGB cluster {cluster} at location {clusterInfo.location_effect}: {string.Join(", ", effects)}");
    }
}
var colour = device.GetFeature<Feature8070>();
if (colour != null)
{
    var colourInfo = await colour.GetInfo();
    for (int zone = 0; zone < colourInfo.zone_count; zone++)
    {
        var zoneInfo = await colour.GetZoneInfo(zone);
        Console.WriteLine($"LED zone {zone}: {zoneInfo.location_effect}, {zoneInfo.effects_number} effects");
    }
}

var battery = await device.GetFeature<Feature1004>().GetBatteryStatus();
// The cast makes battery_level print as a BATTERY_LEVEL name; a value with no name prints as its
// number.
Console.WriteLine($"Battery: {battery.state_of_charge} %, level {(Feature1004.BATTERY_LEVEL)battery.battery_level}, {battery.charging_status}");

// The value is read back with the same first argument as the read above, so the printed number is
// what the device kept, not what was sent.
await dpi.SetSensorDPI(0, 1600, 0);
Console.WriteLine($"DPI set to 1600, device reports {(await dpi.GetSensorDPI(0)).dpi}");
// Last picks the last enabled directory entry and throws InvalidOperationException when no entry
// is enabled.
int other = directory.Where(e => e.enabled).Select(e => e.sector).Last();
await onboard.SetActiveProfile(other);
// GetActiveProfile reads the sector back from the device, so the second number shows whether the
// switch took effect.
Console.WriteLine($"Active profile set to sector {other}, device reports sector {await onboard.GetActiveProfile()}");

// Decode leaves the fields a behaviour or opcode doesn't use at 0, so each branch prints only the
// fields that its case fills.
static string Describe(Feature8100.OnboardMacro macro)
{
    switch (macro.button_behavior)
    {
        case Feature8100.BUTTON_BEHAVIOR.REMAPPING:
            switch (macro.remapping_opcode)
            {
                case Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON: return $"mouse button {(MouseButton)macro.mouse_button}";
                case Feature8100.REMAPPING_OPCODES.MAPPED_TO_STANDARD_KEY: return $"key 0x{macro.key_code:X2} modifiers 0x{macro.modifier:X2}";
                // Covers MAPPED_TO_CONSUMER_KEY and any other opcode; for any other opcode,
                // consumer_key was never decoded and prints as 0x0000.
                default: return $"consumer key 0x{macro.consumer_key:X4}";
            }
        case Feature8100.BUTTON_BEHAVIOR.FUNCTION_EXECUTION:
            // Only ENABLED_PROFILE_SPECIFIC_NUMBER carries a number, the profile from the button's
            // fourth byte; every other function prints its enum name.
            return macro.function_opcode == Feature8100.FUNCTION_OPCODES.ENABLED_PROFILE_SPECIFIC_NUMBER ? $"profile {macro.enabled_profile}" : macro.function_opcode.ToString();
        case Feature8100.BUTTON_BEHAVIOR.EXECUTE_MACRO:
            return $"macro at 0x{macro.macro_address:X}";
        default:
            // STOP_MACRO, STOP_ALL_MACROS, DISABLED and any unnamed nibble print as the enum's
            // text.
            return macro.button_behavior.ToString();
    }
}
