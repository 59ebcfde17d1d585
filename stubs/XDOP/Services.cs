// Replacement of the maker's device framework: the generated service namespace (interfaces, change delegates and
// service classes that forward every call, property read and event through XDOPLib.IService to the device).
using CodeGenerator;
using XDOPLib;

namespace XDOP.schemas_galdevia_org.service
{
    public delegate void OnChangeTerminalLCD6x4PanelBlinkState(bool newValue);
    public delegate void OnChangeTerminalLCD6x4PanelBuzzerTime(byte newValue);
    public delegate void OnChangeTerminalLCD6x4PanelKeyState(byte[] newValue);
    public delegate void OnChangeTerminalLCD6x4PanelLEDGroups(byte[] newValue);
    public delegate void OnChangeTerminalLCD6x4PanelLLDisplay(string newValue);
    public delegate void OnChangeTerminalLCD6x4PanelLMDisplay(string newValue);
    public delegate void OnChangeTerminalLCD6x4PanelLRDisplay(string newValue);
    public delegate void OnChangeTerminalLCD6x4PanelULDisplay(string newValue);
    public delegate void OnChangeTerminalLCD6x4PanelUMDisplay(string newValue);
    public delegate void OnChangeTerminalLCD6x4PanelURDisplay(string newValue);
    public delegate void OnChangeTerminalLCD4x4PanelBlinkState(bool newValue);
    public delegate void OnChangeTerminalLCD4x4PanelLLDisplay(string newValue);
    public delegate void OnChangeTerminalLCD4x4PanelLRDisplay(string newValue);
    public delegate void OnChangeTerminalLCD4x4PanelULDisplay(string newValue);
    public delegate void OnChangeTerminalLCD4x4PanelURDisplay(string newValue);
    public delegate void OnChangeTreadmillUserControlControlStatus(byte newValue);
    public delegate void OnChangeTreadmillUserControlHrcStatus(byte newValue);
    public delegate void OnChangeTreadmillUserControlMode(byte newValue);
    public delegate void OnChangeTreadmillUserControlNextStepCountdown(byte newValue);
    public delegate void OnChangeTreadmillUserControlStep(byte newValue);
    public delegate void OnChangeTreadmillDirectControlAcceleration(float newValue);
    public delegate void OnChangeTreadmillDirectControlActualGrade(float newValue);
    public delegate void OnChangeTreadmillDirectControlActualSpeed(float newValue);
    public delegate void OnChangeTreadmillDirectControlDriveStatus(byte newValue);
    public delegate void OnChangeTreadmillDirectControlElevatorStatus(byte newValue);
    public delegate void OnChangeTreadmillDirectControlFinalGrade(float newValue);
    public delegate void OnChangeTreadmillDirectControlFinalSpeed(float newValue);
    public delegate void OnChangeTreadmillGeneralConfigError(byte newValue);
    public delegate void OnChangeTreadmillMeasuresDistance(float newValue);
    public delegate void OnChangeTreadmillMeasuresHeartRate(byte newValue);
    public delegate void OnChangeTreadmillMeasuresTime(uint newValue);
    public delegate void OnChangeMCU5FlashUpdateUpdatePageCountdown(ushort newValue);

    public interface ISTerminalLCD6x4Panel
    {
        bool BlinkState { get; }
        byte BuzzerTime { get; }
        byte[] KeyState { get; }
        byte[] LEDGroups { get; }
        string LLDisplay { get; }
        string LMDisplay { get; }
        string LRDisplay { get; }
        string ULDisplay { get; }
        string UMDisplay { get; }
        string URDisplay { get; }
        event OnChangeTerminalLCD6x4PanelBlinkState BlinkStateChanged;
        event OnChangeTerminalLCD6x4PanelBuzzerTime BuzzerTimeChanged;
        event OnChangeTerminalLCD6x4PanelKeyState KeyStateChanged;
        event OnChangeTerminalLCD6x4PanelLEDGroups LEDGroupsChanged;
        event OnChangeTerminalLCD6x4PanelLLDisplay LLDisplayChanged;
        event OnChangeTerminalLCD6x4PanelLMDisplay LMDisplayChanged;
        event OnChangeTerminalLCD6x4PanelLRDisplay LRDisplayChanged;
        event OnChangeTerminalLCD6x4PanelULDisplay ULDisplayChanged;
        event OnChangeTerminalLCD6x4PanelUMDisplay UMDisplayChanged;
        event OnChangeTerminalLCD6x4PanelURDisplay URDisplayChanged;
        void KeyDown(char key);
        void KeyUp(char key);
        void Beep(byte duration);
        byte GetDistanceUnit(ref byte unit);
        byte GetGradeUnit(ref byte unit);
        byte GetSpeedUnit(ref byte unit);
        void SetDistanceUnit(byte unit);
        void SetGradeUnit(byte unit);
        void SetSpeedUnit(byte unit);
        void SetModeLED(byte mode, bool blink);
        void GetKeyLock(ref bool _lock);
        void SetKeyLock(bool _lock);
    }

    public class TerminalLCD6x4Panel : ServiceObjectBase, ISTerminalLCD6x4Panel
    {
        public const string CodeGeneratorServiceType = "urn:schemas-coscom-org:service:TerminalLCD6x4Panel:1";
        public TerminalLCD6x4Panel(IService service) : base(service, CodeGeneratorServiceType) { }
        public bool BlinkState { get { return Get<bool>("BlinkState"); } }
        public byte BuzzerTime { get { return Get<byte>("BuzzerTime"); } }
        public byte[] KeyState { get { return Get<byte[]>("KeyState"); } }
        public byte[] LEDGroups { get { return Get<byte[]>("LEDGroups"); } }
        public string LLDisplay { get { return Get<string>("LLDisplay"); } }
        public string LMDisplay { get { return Get<string>("LMDisplay"); } }
        public string LRDisplay { get { return Get<string>("LRDisplay"); } }
        public string ULDisplay { get { return Get<string>("ULDisplay"); } }
        public string UMDisplay { get { return Get<string>("UMDisplay"); } }
        public string URDisplay { get { return Get<string>("URDisplay"); } }
        public event OnChangeTerminalLCD6x4PanelBlinkState BlinkStateChanged { add { On("BlinkState", value); } remove { Off("BlinkState", value); } }
        public event OnChangeTerminalLCD6x4PanelBuzzerTime BuzzerTimeChanged { add { On("BuzzerTime", value); } remove { Off("BuzzerTime", value); } }
        public event OnChangeTerminalLCD6x4PanelKeyState KeyStateChanged { add { On("KeyState", value); } remove { Off("KeyState", value); } }
        public event OnChangeTerminalLCD6x4PanelLEDGroups LEDGroupsChanged { add { On("LEDGroups", value); } remove { Off("LEDGroups", value); } }
        public event OnChangeTerminalLCD6x4PanelLLDisplay LLDisplayChanged { add { On("LLDisplay", value); } remove { Off("LLDisplay", value); } }
        public event OnChangeTerminalLCD6x4PanelLMDisplay LMDisplayChanged { add { On("LMDisplay", value); } remove { Off("LMDisplay", value); } }
        public event OnChangeTerminalLCD6x4PanelLRDisplay LRDisplayChanged { add { On("LRDisplay", value); } remove { Off("LRDisplay", value); } }
        public event OnChangeTerminalLCD6x4PanelULDisplay ULDisplayChanged { add { On("ULDisplay", value); } remove { Off("ULDisplay", value); } }
        public event OnChangeTerminalLCD6x4PanelUMDisplay UMDisplayChanged { add { On("UMDisplay", value); } remove { Off("UMDisplay", value); } }
        public event OnChangeTerminalLCD6x4PanelURDisplay URDisplayChanged { add { On("URDisplay", value); } remove { Off("URDisplay", value); } }
        public void KeyDown(char key) { Call("KeyDown", key); }
        public void KeyUp(char key) { Call("KeyUp", key); }
        public void Beep(byte duration) { Call("Beep", duration); }
        public byte GetDistanceUnit(ref byte unit) { string[] r = Call("GetDistanceUnit", unit); Out(ref unit, r[0]); return Value<byte>(r[1]); }
        public byte GetGradeUnit(ref byte unit) { string[] r = Call("GetGradeUnit", unit); Out(ref unit, r[0]); return Value<byte>(r[1]); }
        public byte GetSpeedUnit(ref byte unit) { string[] r = Call("GetSpeedUnit", unit); Out(ref unit, r[0]); return Value<byte>(r[1]); }
        public void SetDistanceUnit(byte unit) { Call("SetDistanceUnit", unit); }
        public void SetGradeUnit(byte unit) { Call("SetGradeUnit", unit); }
        public void SetSpeedUnit(byte unit) { Call("SetSpeedUnit", unit); }
        public void SetModeLED(byte mode, bool blink) { Call("SetModeLED", mode, blink); }
        public void GetKeyLock(ref bool _lock) { string[] r = Call("GetKeyLock", _lock); Out(ref _lock, r[0]); }
        public void SetKeyLock(bool _lock) { Call("SetKeyLock", _lock); }
    }

    public interface ISTerminalLCD4x4Panel
    {
        bool BlinkState { get; }
        string LLDisplay { get; }
        string LRDisplay { get; }
        string ULDisplay { get; }
        string URDisplay { get; }
        event OnChangeTerminalLCD4x4PanelBlinkState BlinkStateChanged;
        event OnChangeTerminalLCD4x4PanelLLDisplay LLDisplayChanged;
        event OnChangeTerminalLCD4x4PanelLRDisplay LRDisplayChanged;
        event OnChangeTerminalLCD4x4PanelULDisplay ULDisplayChanged;
        event OnChangeTerminalLCD4x4PanelURDisplay URDisplayChanged;
        void KeyDown(char key);
        void KeyUp(char key);
    }

    public class TerminalLCD4x4Panel : ServiceObjectBase, ISTerminalLCD4x4Panel
    {
        public const string CodeGeneratorServiceType = "urn:schemas-coscom-org:service:TerminalLCD4x4Panel:1";
        public TerminalLCD4x4Panel(IService service) : base(service, CodeGeneratorServiceType) { }
        public bool BlinkState { get { return Get<bool>("BlinkState"); } }
        public string LLDisplay { get { return Get<string>("LLDisplay"); } }
        public string LRDisplay { get { return Get<string>("LRDisplay"); } }
        public string ULDisplay { get { return Get<string>("ULDisplay"); } }
        public string URDisplay { get { return Get<string>("URDisplay"); } }
        public event OnChangeTerminalLCD4x4PanelBlinkState BlinkStateChanged { add { On("BlinkState", value); } remove { Off("BlinkState", value); } }
        public event OnChangeTerminalLCD4x4PanelLLDisplay LLDisplayChanged { add { On("LLDisplay", value); } remove { Off("LLDisplay", value); } }
        public event OnChangeTerminalLCD4x4PanelLRDisplay LRDisplayChanged { add { On("LRDisplay", value); } remove { Off("LRDisplay", value); } }
        public event OnChangeTerminalLCD4x4PanelULDisplay ULDisplayChanged { add { On("ULDisplay", value); } remove { Off("ULDisplay", value); } }
        public event OnChangeTerminalLCD4x4PanelURDisplay URDisplayChanged { add { On("URDisplay", value); } remove { Off("URDisplay", value); } }
        public void KeyDown(char key) { Call("KeyDown", key); }
        public void KeyUp(char key) { Call("KeyUp", key); }
    }

    public interface ISTreadmillUserControl
    {
        byte ControlStatus { get; }
        byte HrcStatus { get; }
        byte Mode { get; }
        byte NextStepCountdown { get; }
        byte Step { get; }
        event OnChangeTreadmillUserControlControlStatus ControlStatusChanged;
        event OnChangeTreadmillUserControlHrcStatus HrcStatusChanged;
        event OnChangeTreadmillUserControlMode ModeChanged;
        event OnChangeTreadmillUserControlNextStepCountdown NextStepCountdownChanged;
        event OnChangeTreadmillUserControlStep StepChanged;
        void Cooldown(float speed, float grade, ushort duration);
        void Countdown(byte hrs, byte min, byte sec, bool stopFlag);
        void DecGrade();
        void DecSpeed(byte accelIndex);
        void FreezeStepperTestPause(ref bool freezed);
        void GetHRCStatus(ref byte heartRate, ref byte controlState, ref byte minHeartRate, ref byte maxHeartRate);
        void GetNextStepStatus(ref byte mode, ref float speed, ref float grade, ref byte countdown);
        void GetPersonData(ref char sex, ref byte age, ref byte weight, ref byte size);
        void GetProfListEntry(byte index, ref byte number, ref byte intervalType, ref bool allowed);
        byte GetProfListSize(ref byte size);
        void GetProfileStatus(ref byte number, ref byte step, ref float speed, ref float grade, ref byte intervalType, ref ushort intervalStart, ref ushort intervalEnd);
        void GetTestListEntry(byte index, ref string name, ref byte number, ref byte testType, ref bool allowed);
        byte GetTestListSize(ref byte size);
        void GetTestStatus(ref string name, ref byte number, ref byte testType, ref byte step);
        void GetUKKTestResult(ref byte heartRate500, ref byte heartRate1000, ref byte heartRate1500, ref byte heartRate2000, ref byte heartRateAverage, ref ushort time2000, ref byte index);
        void HoldGrade();
        void HoldSpeed();
        void IncGrade();
        void IncSpeed(byte accelIndex);
        void Pause();
        void ProfileStepBack();
        void ProfileStepForward();
        void QuickStop();
        void SetPersonData(char sex, byte age, byte weight, byte size);
        void SetProfileStepInterval(ushort intervalEnd);
        void ShowNextStep(byte mode, float speed, float grade, byte time);
        void StartHeartRateControl(float maxSpeed, byte maxHeartrate, byte minHeartrate);
        void StartManual();
        void StartNextStepperTestInterval();
        void StartProfile(byte number, byte scaleSpeed, byte scaleGrade, byte scaleInterval);
        void StartTestConconi(float startSpeed, ushort interval, float speedIncrement);
        void StartTestCooper();
        void StartTestGardner();
        void StartTestProfile(byte number);
        void StartTestRamp(float endSpeed, byte interval);
        void StartTestStepper(float startSpeed, ushort intervalTime, float speedIncrement, byte accelIndex, ushort pauseTime);
        void StartTestUKK(char sex, byte age, byte weight, byte size);
        void Stop();
        void TestCooperStepBack();
        void TestCooperStepForward();
    }

    public class TreadmillUserControl : ServiceObjectBase, ISTreadmillUserControl
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:TreadmillUserControl:1";
        public TreadmillUserControl(IService service) : base(service, CodeGeneratorServiceType) { }
        public byte ControlStatus { get { return Get<byte>("ControlStatus"); } }
        public byte HrcStatus { get { return Get<byte>("HrcStatus"); } }
        public byte Mode { get { return Get<byte>("Mode"); } }
        public byte NextStepCountdown { get { return Get<byte>("NextStepCountdown"); } }
        public byte Step { get { return Get<byte>("Step"); } }
        public event OnChangeTreadmillUserControlControlStatus ControlStatusChanged { add { On("ControlStatus", value); } remove { Off("ControlStatus", value); } }
        public event OnChangeTreadmillUserControlHrcStatus HrcStatusChanged { add { On("HrcStatus", value); } remove { Off("HrcStatus", value); } }
        public event OnChangeTreadmillUserControlMode ModeChanged { add { On("Mode", value); } remove { Off("Mode", value); } }
        public event OnChangeTreadmillUserControlNextStepCountdown NextStepCountdownChanged { add { On("NextStepCountdown", value); } remove { Off("NextStepCountdown", value); } }
        public event OnChangeTreadmillUserControlStep StepChanged { add { On("Step", value); } remove { Off("Step", value); } }
        public void Cooldown(float speed, float grade, ushort duration) { Call("Cooldown", speed, grade, duration); }
        public void Countdown(byte hrs, byte min, byte sec, bool stopFlag) { Call("Countdown", hrs, min, sec, stopFlag); }
        public void DecGrade() { Call("DecGrade"); }
        public void DecSpeed(byte accelIndex) { Call("DecSpeed", accelIndex); }
        public void FreezeStepperTestPause(ref bool freezed) { string[] r = Call("FreezeStepperTestPause", freezed); Out(ref freezed, r[0]); }
        public void GetHRCStatus(ref byte heartRate, ref byte controlState, ref byte minHeartRate, ref byte maxHeartRate) { string[] r = Call("GetHRCStatus", heartRate, controlState, minHeartRate, maxHeartRate); Out(ref heartRate, r[0]); Out(ref controlState, r[1]); Out(ref minHeartRate, r[2]); Out(ref maxHeartRate, r[3]); }
        public void GetNextStepStatus(ref byte mode, ref float speed, ref float grade, ref byte countdown) { string[] r = Call("GetNextStepStatus", mode, speed, grade, countdown); Out(ref mode, r[0]); Out(ref speed, r[1]); Out(ref grade, r[2]); Out(ref countdown, r[3]); }
        public void GetPersonData(ref char sex, ref byte age, ref byte weight, ref byte size) { string[] r = Call("GetPersonData", sex, age, weight, size); Out(ref sex, r[0]); Out(ref age, r[1]); Out(ref weight, r[2]); Out(ref size, r[3]); }
        public void GetProfListEntry(byte index, ref byte number, ref byte intervalType, ref bool allowed) { string[] r = Call("GetProfListEntry", index, number, intervalType, allowed); Out(ref number, r[1]); Out(ref intervalType, r[2]); Out(ref allowed, r[3]); }
        public byte GetProfListSize(ref byte size) { string[] r = Call("GetProfListSize", size); Out(ref size, r[0]); return Value<byte>(r[1]); }
        public void GetProfileStatus(ref byte number, ref byte step, ref float speed, ref float grade, ref byte intervalType, ref ushort intervalStart, ref ushort intervalEnd) { string[] r = Call("GetProfileStatus", number, step, speed, grade, intervalType, intervalStart, intervalEnd); Out(ref number, r[0]); Out(ref step, r[1]); Out(ref speed, r[2]); Out(ref grade, r[3]); Out(ref intervalType, r[4]); Out(ref intervalStart, r[5]); Out(ref intervalEnd, r[6]); }
        public void GetTestListEntry(byte index, ref string name, ref byte number, ref byte testType, ref bool allowed) { string[] r = Call("GetTestListEntry", index, name, number, testType, allowed); Out(ref name, r[1]); Out(ref number, r[2]); Out(ref testType, r[3]); Out(ref allowed, r[4]); }
        public byte GetTestListSize(ref byte size) { string[] r = Call("GetTestListSize", size); Out(ref size, r[0]); return Value<byte>(r[1]); }
        public void GetTestStatus(ref string name, ref byte number, ref byte testType, ref byte step) { string[] r = Call("GetTestStatus", name, number, testType, step); Out(ref name, r[0]); Out(ref number, r[1]); Out(ref testType, r[2]); Out(ref step, r[3]); }
        public void GetUKKTestResult(ref byte heartRate500, ref byte heartRate1000, ref byte heartRate1500, ref byte heartRate2000, ref byte heartRateAverage, ref ushort time2000, ref byte index) { string[] r = Call("GetUKKTestResult", heartRate500, heartRate1000, heartRate1500, heartRate2000, heartRateAverage, time2000, index); Out(ref heartRate500, r[0]); Out(ref heartRate1000, r[1]); Out(ref heartRate1500, r[2]); Out(ref heartRate2000, r[3]); Out(ref heartRateAverage, r[4]); Out(ref time2000, r[5]); Out(ref index, r[6]); }
        public void HoldGrade() { Call("HoldGrade"); }
        public void HoldSpeed() { Call("HoldSpeed"); }
        public void IncGrade() { Call("IncGrade"); }
        public void IncSpeed(byte accelIndex) { Call("IncSpeed", accelIndex); }
        public void Pause() { Call("Pause"); }
        public void ProfileStepBack() { Call("ProfileStepBack"); }
        public void ProfileStepForward() { Call("ProfileStepForward"); }
        public void QuickStop() { Call("QuickStop"); }
        public void SetPersonData(char sex, byte age, byte weight, byte size) { Call("SetPersonData", sex, age, weight, size); }
        public void SetProfileStepInterval(ushort intervalEnd) { Call("SetProfileStepInterval", intervalEnd); }
        public void ShowNextStep(byte mode, float speed, float grade, byte time) { Call("ShowNextStep", mode, speed, grade, time); }
        public void StartHeartRateControl(float maxSpeed, byte maxHeartrate, byte minHeartrate) { Call("StartHeartRateControl", maxSpeed, maxHeartrate, minHeartrate); }
        public void StartManual() { Call("StartManual"); }
        public void StartNextStepperTestInterval() { Call("StartNextStepperTestInterval"); }
        public void StartProfile(byte number, byte scaleSpeed, byte scaleGrade, byte scaleInterval) { Call("StartProfile", number, scaleSpeed, scaleGrade, scaleInterval); }
        public void StartTestConconi(float startSpeed, ushort interval, float speedIncrement) { Call("StartTestConconi", startSpeed, interval, speedIncrement); }
        public void StartTestCooper() { Call("StartTestCooper"); }
        public void StartTestGardner() { Call("StartTestGardner"); }
        public void StartTestProfile(byte number) { Call("StartTestProfile", number); }
        public void StartTestRamp(float endSpeed, byte interval) { Call("StartTestRamp", endSpeed, interval); }
        public void StartTestStepper(float startSpeed, ushort intervalTime, float speedIncrement, byte accelIndex, ushort pauseTime) { Call("StartTestStepper", startSpeed, intervalTime, speedIncrement, accelIndex, pauseTime); }
        public void StartTestUKK(char sex, byte age, byte weight, byte size) { Call("StartTestUKK", sex, age, weight, size); }
        public void Stop() { Call("Stop"); }
        public void TestCooperStepBack() { Call("TestCooperStepBack"); }
        public void TestCooperStepForward() { Call("TestCooperStepForward"); }
    }

    public interface ISTreadmillDirectControl
    {
        float Acceleration { get; }
        float ActualGrade { get; }
        float ActualSpeed { get; }
        byte DriveStatus { get; }
        byte ElevatorStatus { get; }
        float FinalGrade { get; }
        float FinalSpeed { get; }
        event OnChangeTreadmillDirectControlAcceleration AccelerationChanged;
        event OnChangeTreadmillDirectControlActualGrade ActualGradeChanged;
        event OnChangeTreadmillDirectControlActualSpeed ActualSpeedChanged;
        event OnChangeTreadmillDirectControlDriveStatus DriveStatusChanged;
        event OnChangeTreadmillDirectControlElevatorStatus ElevatorStatusChanged;
        event OnChangeTreadmillDirectControlFinalGrade FinalGradeChanged;
        event OnChangeTreadmillDirectControlFinalSpeed FinalSpeedChanged;
        void GetDriveStatus(ref byte driveStatus, ref float actualSpeed, ref float finalSpeed, ref float acceleration);
        void GetElevatorStatus(ref byte elevatorStatus, ref float actualGrade, ref float finalGrade);
        void SetDriveSpeed(float speed, byte accelIndex, float acceleration);
        void SetAcceleration(int accel);
        void SetElevatorGrade(float grade);
        void GetDriveAccelDecelRange(ref byte minIndex, ref byte maxIndex, ref float minValue, ref float maxValue);
        void GetDriveSpeedRange(ref float minSpeed, ref float maxSpeed);
        void GetElevatorGradeRange(ref float minGrade, ref float maxGrade);
    }

    public class TreadmillDirectControl : ServiceObjectBase, ISTreadmillDirectControl
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:TreadmillDirectControl:1";
        public TreadmillDirectControl(IService service) : base(service, CodeGeneratorServiceType) { }
        public float Acceleration { get { return Get<float>("Acceleration"); } }
        public float ActualGrade { get { return Get<float>("ActualGrade"); } }
        public float ActualSpeed { get { return Get<float>("ActualSpeed"); } }
        public byte DriveStatus { get { return Get<byte>("DriveStatus"); } }
        public byte ElevatorStatus { get { return Get<byte>("ElevatorStatus"); } }
        public float FinalGrade { get { return Get<float>("FinalGrade"); } }
        public float FinalSpeed { get { return Get<float>("FinalSpeed"); } }
        public event OnChangeTreadmillDirectControlAcceleration AccelerationChanged { add { On("Acceleration", value); } remove { Off("Acceleration", value); } }
        public event OnChangeTreadmillDirectControlActualGrade ActualGradeChanged { add { On("ActualGrade", value); } remove { Off("ActualGrade", value); } }
        public event OnChangeTreadmillDirectControlActualSpeed ActualSpeedChanged { add { On("ActualSpeed", value); } remove { Off("ActualSpeed", value); } }
        public event OnChangeTreadmillDirectControlDriveStatus DriveStatusChanged { add { On("DriveStatus", value); } remove { Off("DriveStatus", value); } }
        public event OnChangeTreadmillDirectControlElevatorStatus ElevatorStatusChanged { add { On("ElevatorStatus", value); } remove { Off("ElevatorStatus", value); } }
        public event OnChangeTreadmillDirectControlFinalGrade FinalGradeChanged { add { On("FinalGrade", value); } remove { Off("FinalGrade", value); } }
        public event OnChangeTreadmillDirectControlFinalSpeed FinalSpeedChanged { add { On("FinalSpeed", value); } remove { Off("FinalSpeed", value); } }
        public void GetDriveStatus(ref byte driveStatus, ref float actualSpeed, ref float finalSpeed, ref float acceleration) { string[] r = Call("GetDriveStatus", driveStatus, actualSpeed, finalSpeed, acceleration); Out(ref driveStatus, r[0]); Out(ref actualSpeed, r[1]); Out(ref finalSpeed, r[2]); Out(ref acceleration, r[3]); }
        public void GetElevatorStatus(ref byte elevatorStatus, ref float actualGrade, ref float finalGrade) { string[] r = Call("GetElevatorStatus", elevatorStatus, actualGrade, finalGrade); Out(ref elevatorStatus, r[0]); Out(ref actualGrade, r[1]); Out(ref finalGrade, r[2]); }
        public void SetDriveSpeed(float speed, byte accelIndex, float acceleration) { Call("SetDriveSpeed", speed, accelIndex, acceleration); }
        public void SetAcceleration(int accel) { Call("SetAcceleration", accel); }
        public void SetElevatorGrade(float grade) { Call("SetElevatorGrade", grade); }
        public void GetDriveAccelDecelRange(ref byte minIndex, ref byte maxIndex, ref float minValue, ref float maxValue) { string[] r = Call("GetDriveAccelDecelRange", minIndex, maxIndex, minValue, maxValue); Out(ref minIndex, r[0]); Out(ref maxIndex, r[1]); Out(ref minValue, r[2]); Out(ref maxValue, r[3]); }
        public void GetDriveSpeedRange(ref float minSpeed, ref float maxSpeed) { string[] r = Call("GetDriveSpeedRange", minSpeed, maxSpeed); Out(ref minSpeed, r[0]); Out(ref maxSpeed, r[1]); }
        public void GetElevatorGradeRange(ref float minGrade, ref float maxGrade) { string[] r = Call("GetElevatorGradeRange", minGrade, maxGrade); Out(ref minGrade, r[0]); Out(ref maxGrade, r[1]); }
    }

    public interface ISTreadmillGeneralConfig
    {
        byte Error { get; }
        event OnChangeTreadmillGeneralConfigError ErrorChanged;
        void GetDefaultType(ref byte type, ref byte subType);
        void GetFirmwareVersion(ref string version);
        void GetType(ref byte type, ref byte subType);
        void SetFailSafeTimeout(byte timeout, ref byte oldValue);
        byte GetOEMCode(ref byte code);
        void SetOEMCode(byte code);
        void GetRTCTime(ref byte sec, ref byte min, ref byte hrs, ref byte day, ref byte month, ref ushort year);
        void SetRTCTime(byte sec, byte min, byte hrs, byte day, byte month, ushort year);
        void GetSerialNumber(ref char code1, ref char code2, ref char code3, ref uint num8);
        void SetSerialNumber(char code1, char code2, char code3, uint num8);
        void SetSerialNumber(char code1, char code2, char code3, uint num8, byte key1, byte key2);
        byte GetTypeListCount(ref byte size);
        void GetTypeListEntry(byte index, ref byte type, ref byte subType);
        void SetType(byte type, byte subType);
        void GetErrors(ref byte controlError, ref byte driveError, ref byte elevatorError);
        byte[] GetLockMask(ref byte[] mask);
        void SetProtocolParams(bool processChecksum, bool appendCRLF, bool outputDescNames);
    }

    public class TreadmillGeneralConfig : ServiceObjectBase, ISTreadmillGeneralConfig
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:TreadmillGeneralConfig:1";
        public TreadmillGeneralConfig(IService service) : base(service, CodeGeneratorServiceType) { }
        public byte Error { get { return Get<byte>("Error"); } }
        public event OnChangeTreadmillGeneralConfigError ErrorChanged { add { On("Error", value); } remove { Off("Error", value); } }
        public void GetDefaultType(ref byte type, ref byte subType) { string[] r = Call("GetDefaultType", type, subType); Out(ref type, r[0]); Out(ref subType, r[1]); }
        public void GetFirmwareVersion(ref string version) { string[] r = Call("GetFirmwareVersion", version); Out(ref version, r[0]); }
        public void GetType(ref byte type, ref byte subType) { string[] r = Call("GetType", type, subType); Out(ref type, r[0]); Out(ref subType, r[1]); }
        public void SetFailSafeTimeout(byte timeout, ref byte oldValue) { string[] r = Call("SetFailSafeTimeout", timeout, oldValue); Out(ref oldValue, r[1]); }
        public byte GetOEMCode(ref byte code) { string[] r = Call("GetOEMCode", code); Out(ref code, r[0]); return Value<byte>(r[1]); }
        public void SetOEMCode(byte code) { Call("SetOEMCode", code); }
        public void GetRTCTime(ref byte sec, ref byte min, ref byte hrs, ref byte day, ref byte month, ref ushort year) { string[] r = Call("GetRTCTime", sec, min, hrs, day, month, year); Out(ref sec, r[0]); Out(ref min, r[1]); Out(ref hrs, r[2]); Out(ref day, r[3]); Out(ref month, r[4]); Out(ref year, r[5]); }
        public void SetRTCTime(byte sec, byte min, byte hrs, byte day, byte month, ushort year) { Call("SetRTCTime", sec, min, hrs, day, month, year); }
        public void GetSerialNumber(ref char code1, ref char code2, ref char code3, ref uint num8) { string[] r = Call("GetSerialNumber", code1, code2, code3, num8); Out(ref code1, r[0]); Out(ref code2, r[1]); Out(ref code3, r[2]); Out(ref num8, r[3]); }
        public void SetSerialNumber(char code1, char code2, char code3, uint num8) { Call("SetSerialNumber", code1, code2, code3, num8); }
        public void SetSerialNumber(char code1, char code2, char code3, uint num8, byte key1, byte key2) { Call("SetSerialNumber", code1, code2, code3, num8, key1, key2); }
        public byte GetTypeListCount(ref byte size) { string[] r = Call("GetTypeListCount", size); Out(ref size, r[0]); return Value<byte>(r[1]); }
        public void GetTypeListEntry(byte index, ref byte type, ref byte subType) { string[] r = Call("GetTypeListEntry", index, type, subType); Out(ref type, r[1]); Out(ref subType, r[2]); }
        public void SetType(byte type, byte subType) { Call("SetType", type, subType); }
        public void GetErrors(ref byte controlError, ref byte driveError, ref byte elevatorError) { string[] r = Call("GetErrors", controlError, driveError, elevatorError); Out(ref controlError, r[0]); Out(ref driveError, r[1]); Out(ref elevatorError, r[2]); }
        public byte[] GetLockMask(ref byte[] mask) { string[] r = Call("GetLockMask", mask); Out(ref mask, r[0]); return Value<byte[]>(r[1]); }
        public void SetProtocolParams(bool processChecksum, bool appendCRLF, bool outputDescNames) { Call("SetProtocolParams", processChecksum, appendCRLF, outputDescNames); }
    }

    public interface ISTreadmillMeasures
    {
        float Distance { get; }
        float Energy { get; }
        byte HeartRate { get; }
        float MET { get; }
        float Power { get; }
        uint Time { get; }
        event OnChangeTreadmillMeasuresDistance DistanceChanged;
        event OnChangeTreadmillMeasuresHeartRate HeartRateChanged;
        event OnChangeTreadmillMeasuresTime TimeChanged;
        void ResetDistance();
        void ResetEnergy();
        void ResetTime();
        void SetEventMask(byte[] mask);
        void SetHeartRate(byte heartRate);
    }

    public class TreadmillMeasures : ServiceObjectBase, ISTreadmillMeasures
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:TreadmillMeasures:1";
        public TreadmillMeasures(IService service) : base(service, CodeGeneratorServiceType) { }

        /// <summary>Whether the device's service offers SetHeartRate; unknown (null) until the service is loaded.</summary>
        public bool? SetHeartRateAvailable { get { return ServiceLoaded ? Members.Contains("SetHeartRate") : (bool?)null; } }
        public float Distance { get { return Get<float>("Distance"); } }
        public float Energy { get { return Get<float>("Energy"); } }
        public byte HeartRate { get { return Get<byte>("HeartRate"); } }
        public float MET { get { return Get<float>("MET"); } }
        public float Power { get { return Get<float>("Power"); } }
        public uint Time { get { return Get<uint>("Time"); } }
        public event OnChangeTreadmillMeasuresDistance DistanceChanged { add { On("Distance", value); } remove { Off("Distance", value); } }
        public event OnChangeTreadmillMeasuresHeartRate HeartRateChanged { add { On("HeartRate", value); } remove { Off("HeartRate", value); } }
        public event OnChangeTreadmillMeasuresTime TimeChanged { add { On("Time", value); } remove { Off("Time", value); } }
        public void ResetDistance() { Call("ResetDistance"); }
        public void ResetEnergy() { Call("ResetEnergy"); }
        public void ResetTime() { Call("ResetTime"); }
        public void SetEventMask(byte[] mask) { Call("SetEventMask", mask); }
        public void SetHeartRate(byte heartRate) { Call("SetHeartRate", heartRate); }
    }

    public interface ISTreadmillOptions
    {
        void GetOption(char level, byte number, ref int value, ref int min, ref int max);
        void SetOption(char level, byte number, int value, byte key1, byte key2);
        void GetListSize(char level, byte number, ref byte size);
        void GetListEntry(char level, byte number, byte index, ref int value);
        void GetVersion(ref string version);
    }

    public class TreadmillOptions : ServiceObjectBase, ISTreadmillOptions
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:TreadmillOptions:1";
        public TreadmillOptions(IService service) : base(service, CodeGeneratorServiceType) { }
        public void GetOption(char level, byte number, ref int value, ref int min, ref int max) { string[] r = Call("GetOption", level, number, value, min, max); Out(ref value, r[2]); Out(ref min, r[3]); Out(ref max, r[4]); }
        public void SetOption(char level, byte number, int value, byte key1, byte key2) { Call("SetOption", level, number, value, key1, key2); }
        public void GetListSize(char level, byte number, ref byte size) { string[] r = Call("GetListSize", level, number, size); Out(ref size, r[2]); }
        public void GetListEntry(char level, byte number, byte index, ref int value) { string[] r = Call("GetListEntry", level, number, index, value); Out(ref value, r[3]); }
        public void GetVersion(ref string version) { string[] r = Call("GetVersion", version); Out(ref version, r[0]); }
    }

    public interface ISMCU5FlashUpdate
    {
        event OnChangeMCU5FlashUpdateUpdatePageCountdown UpdatePageCountdownChanged;
        void GetDefaultType(ref byte type, ref byte subType);
        void GetFirmwareVersion(ref string version);
        void ShowUpdateScreen();
        void SoftReset();
        void StartUpdate(byte cypher, byte key2);
        void WriteBuffer(ushort pageNumber, byte[] page, byte cypher, byte key2, ref byte commError);
    }

    public class MCU5FlashUpdate : ServiceObjectBase, ISMCU5FlashUpdate
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:MCU5FlashUpdate:1";
        public MCU5FlashUpdate(IService service) : base(service, CodeGeneratorServiceType) { }
        public event OnChangeMCU5FlashUpdateUpdatePageCountdown UpdatePageCountdownChanged { add { On("UpdatePageCountdown", value); } remove { Off("UpdatePageCountdown", value); } }
        public void GetDefaultType(ref byte type, ref byte subType) { string[] r = Call("GetDefaultType", type, subType); Out(ref type, r[0]); Out(ref subType, r[1]); }
        public void GetFirmwareVersion(ref string version) { string[] r = Call("GetFirmwareVersion", version); Out(ref version, r[0]); }
        public void ShowUpdateScreen() { Call("ShowUpdateScreen"); }
        public void SoftReset() { Call("SoftReset"); }
        public void StartUpdate(byte cypher, byte key2) { Call("StartUpdate", cypher, key2); }
        public void WriteBuffer(ushort pageNumber, byte[] page, byte cypher, byte key2, ref byte commError) { string[] r = Call("WriteBuffer", pageNumber, page, cypher, key2, commError); Out(ref commError, r[4]); }
    }

    public class SunTechTangoStressBPBridge : ServiceObjectBase
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:SunTechTangoStressBPBridge:1";
        public SunTechTangoStressBPBridge(IService service) : base(service, CodeGeneratorServiceType) { }
    }

    public class TreadmillProfileEditor : ServiceObjectBase
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:TreadmillProfileEditor:1";
        public TreadmillProfileEditor(IService service) : base(service, CodeGeneratorServiceType) { }
    }

    public class DataLogger : ServiceObjectBase
    {
        public const string CodeGeneratorServiceType = "urn:schemas-galdevia-org:service:DataLogger:1";
        public DataLogger(IService service) : base(service, CodeGeneratorServiceType) { }
    }
}
