/*
 * Polls PLC variables through an ACP client into device tags and writes telecommand values back to
 * PLC variables. The constructor reads the line's connection options and builds the client helper.
 * OnCommLineStart loads the device file and builds the command maps from its write list.
 * InitDeviceTags and Session both walk the read list: Session creates an empty plcopen value by
 * type name through reflection, fills it with ReadVar and stores it as a tag value. SendCommand
 * finds a write entry by command code, converts the command value into a plcopen value and calls
 * WriteVar.
 */
using Scada.Comm.Devices;
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Scada.Comm.Lang;
using Scada.Config;
using Scada.Lang;
using Scada.Comm.Config;
using sinsegye.acpsharp.plcopen;

namespace Scada.Comm.Drivers.DrvAcp.Logic
{
    /// <summary>
    /// Device logic.
    /// <para>Логика устройства.</para>
    /// </summary>
    public class DevAcpLogic : DeviceLogic
    {
        /// <summary>
        /// Created once in the constructor; its Client handles every read in Session and every
        /// write in SendCommand.
        /// </summary>
        private AcpClientHelper helper;

        /// <summary>
        /// Starts empty in the constructor and is filled by OnCommLineStart; its read list drives
        /// tags and polling, and its write list feeds the command maps.
        /// </summary>
        private AcpDeviceConfig config;

        /// <summary>
        /// Cmd string to config
        /// </summary>
        private Dictionary<string, WriteConfig> cmdByCode;

        /// <summary>
        /// Cmd num to config
        /// </summary>
        private Dictionary<int, WriteConfig> cmdByNum;

        /// <summary>
        /// plcopen namespace
        /// </summary>
        private readonly string plcNS = "sinsegye.acpsharp.plcopen";

        /// <summary>
        /// Initializes a new instance of the <see cref="DevAcpLogic"/> class.
        /// </summary>
        public DevAcpLogic(ICommContext commContext, ILineContext lineContext, DeviceConfig deviceConfig)
            : base(commContext, lineContext, deviceConfig)
        {
            AcpLineConfig lineConfig = new AcpLineConfig();
            // The line file is chosen by comm line number, and the load result is discarded, so a
            // failed load still passes lineConfig's connection options to the helper.
            lineConfig.Load(Storage, AcpLineConfig.GetFileName(LineContext.CommLineNum), out _);
            config = new AcpDeviceConfig();
            helper = new AcpClientHelper(lineConfig.ConnectionOptions);

            CanSendCommands = true;
            // The device does not ask the line for a shared connection; all traffic goes through
            // helper.Client.
            ConnectionRequired = false;
        }


        /// <summary>
        /// Performs actions when starting the communication line.
        /// <para>Выполняет действия при запуске линии связи.</para>
        /// </summary>
        public override void OnCommLineStart()
        {
            // When loading fails, InitCommandMaps is not run and cmdByCode stays null, so
            // FindCommandConfig rejects every command.
            if (config.Load(Storage, AcpDeviceConfig.GetFileName(DeviceNum), out _))
            {
                InitCommandMaps();
            }
        }

        /// <summary>
        /// Performs communication with the device within a communication session.
        /// <para>Осуществляет обмен с устройством в рамках сеанса связи.</para>
        /// </summary>
        public override void Session()
        {
            base.Session();          
            IPlcOpenType varType;
            string error;
            string errorMsg = null;
            foreach (ReadConfig rConfig in config.ReadConfigs)
            {
                // When the type name does not resolve, this read entry is skipped without logging,
                // and its tag keeps its previous value.
                if (CreateInstance(rConfig.DataType, out varType, out error))
                {
                    // ReadVar fills varType in place, so the value is taken from the same instance
                    // right after the call; on a read error the tag is left as it was and the error
                    // is logged.
                    if (!helper.Client.ReadVar(rConfig.VarName, varType, ref errorMsg))
                    {
                        Log.WriteLine(errorMsg);
                        continue;
                    }

                    // STRING values are stored as ASCII tag data, and BOOL values as 1 or 0; every
                    // other type is converted to a double.
                    if (rConfig.DataType == "STRING")
                    {
                        DeviceData.SetAscii(rConfig.TagCode, (varType as sinsegye.acpsharp.plcopen.STRING).Value);
                    }
                    else if (rConfig.DataType == "BOOL")
                    {
                        if (varType is sinsegye.acpsharp.plcopen.BOOL boolType)
                        {
                            DeviceData.Set(rConfig.TagCode, boolType.Value ? 1 : 0);
                        }
                    }
                    else
                    {
                        // A type with no case in PLCConvertDataType returns false here, and the
                        // tag is left unchanged.
                        if (PLCConvertDataType(varType, rConfig.IsArray, out double result, out _))
                        {
                            DeviceData.Set(rConfig.TagCode, result);
                        }

                    }
                }
            }

            // The request and the session are closed even when every read failed.
            FinishRequest();
            FinishSession();
        }

        /// <summary>
        /// Initializes the device tags.
        /// <para>Инициализирует теги устройства.</para>
        /// </summary>
        public override void InitDeviceTags()
        {
            foreach (ReadConfig readConfig in config.ReadConfigs)
            {
                // Each read entry gets its own group, named by its display name and holding one
                // tag, and Session sets that tag by the same TagCode.
                TagGroup tagGroup = new TagGroup(readConfig.DisplayName);
                tagGroup.AddTag(readConfig.TagCode, readConfig.DisplayName);
                DeviceTags.AddGroup(tagGroup);
            }
        }

        /// <summary>
        /// Sends a command to the device.
        /// <para>Передаёт команду ТУ.</para>
        /// </summary>
        public override void SendCommand(TeleCommand cmd)
        {
            base.SendCommand(cmd);
            // Without a client the command is only logged; FinishCommand below still runs.
            if (helper.Client == null)
            {
                Log.WriteLine(Locale.IsRussian ?
                    "Ошибка: соединение с Acp-сервером не установлено" :
                    "Error: connection with the Acp server is not established");
            }
            else
            {
                // The lookup uses only the command code, through cmdByCode.
                if (!FindCommandConfig(cmd, out var commandItem))
                {
                    Log.WriteLine(CommPhrases.InvalidCommand);
                }
                else
                {
                    string dataType = commandItem.DataType;
                    // Numeric and BOOL types take cmd.CmdVal, and STRING takes the command data
                    // string instead.
                    if (DoubleConvertDataType(dataType, cmd.CmdVal, cmd.GetCmdDataString(), commandItem.IsArray, out IPlcOpenType varType, out string error))
                    {
                        // A write failure shows up only as a non-null errorMessage, which is
                        // logged.
                        helper.Client.WriteVar(commandItem.VarName, varType, out string errorMessage);
                        if (errorMessage != null)
                        {
                            Log.WriteLine(errorMessage);
                        }
                    }
                    else
                    {
                        Log.WriteLine("Acp WriteVar Error {0}:{1}", commandItem.VarName, error);
                    }
                }
            }

            FinishCommand();
        }


        private bool FindCommandConfig(TeleCommand cmd, out WriteConfig writeConfig)
        {
            // Returns false when the maps were never built, when the command has no code, or when
            // no entry matches it.
            if (cmdByCode != null && !string.IsNullOrEmpty(cmd.CmdCode) &&
                cmdByCode.TryGetValue(cmd.CmdCode, out writeConfig))
            {
                return true;
            }

            writeConfig = null;
            return false;
        }

        /// <summary>
        /// Converts a command value to a PLCopen type.
        /// </summary>
        private bool DoubleConvertDataType(string dataType, double val, string cmdData, bool isArr, out IPlcOpenType plcOpenType, out string error)
        {
            plcOpenType = null;
            error = null;
            // The type name must appear in KnownTypes.TypeNames before any reflection, which keeps
            // arbitrary names out of the type lookup.
            if (string.IsNullOrEmpty(dataType) || !KnownTypes.TypeNames.Any(s => s == dataType))
            {
                error = CommPhrases.InvalidCommand;
                return false;
            }

            // BOOL accepts exactly 0 or 1; a value such as 0.5 or 2 is rejected with an error.
            if (dataType == "BOOL")
            {
                if (val == 0)
                {
                    plcOpenType = new sinsegye.acpsharp.plcopen.BOOL(false);
                }
                else if (val == 1)
                {
                    plcOpenType = new sinsegye.acpsharp.plcopen.BOOL(true);
                }
                else
                {
                    error = "dataType 不是bool 类型";
                    return false;
                }

                return true;
            }

            if (dataType == "STRING")
            {
                // For STRING the numeric command value is ignored.
                plcOpenType = new sinsegye.acpsharp.plcopen.STRING(cmdData);
                return true;
            }

            try
            {
                // A name that passes the KnownTypes check can still be missing from the assembly,
                // and that is reported as unsupported.
                Type acpType = typeof(IPlcOpenType).Assembly.GetType(plcNS + "." + dataType);
                if (acpType == null)
                {
                    error = "dataType " + dataType + " 不支持";
                    return false;
                }

                // When the type has a constructor taking a double, the target type is double and
                // val is passed unchanged. When it has none, the null target type makes
                // Convert.ChangeType throw, and the catch below turns that into a false result.
                object instance = Activator.CreateInstance(acpType, Convert.ChangeType(val,
                    acpType.GetConstructor(new Type[] { typeof(double) })
                    ?.GetParameters()[0].ParameterType));

                plcOpenType = instance as sinsegye.acpsharp.plcopen.IPlcOpenType;

                if (plcOpenType == null)
                {
                    error = $"无法将 {dataType} 转换为 IPlcOpenType";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any reflection or conversion exception becomes a false result with its message,
                // so SendCommand logs it instead of throwing.
                error = $"创建实例时发生错误: {ex.Message}";
                return false;
            }

            return true;
        }



        /// <summary>
        /// The name comes straight from the read entry, with no KnownTypes check, and is resolved
        /// in the assembly that declares IPlcOpenType.
        /// </summary>
        private bool CreateInstance(string dataType, out IPlcOpenType plc, out string error)
        {
            plc = null;
            error = null;
            // The name is looked up in the assembly that holds IPlcOpenType, where the plcopen
            // types live.
            Type type = typeof(IPlcOpenType).Assembly.GetType(plcNS + "." + dataType);
            if (type == null)
            {
                error = "dataType " + dataType + " 不支持";
                return false;
            }
            // Needs a public parameterless constructor; nothing here catches the exception when
            // there is none, so it leaves Session.
            object instance = Activator.CreateInstance(type);
            if (instance is IPlcOpenType)
            {
                plc = instance as IPlcOpenType;
            }

            return true;
        }



        /// <summary>
        /// PLCopen to Number
        /// </summary>
        private bool PLCConvertDataType(IPlcOpenType plc, bool isArr, out double result, out string error)
        {
            error = null;
            result = 0d;
            // Copies Value into a double. ULINT, LINT and LWORD values above 2^53 lose precision;
            // for example, 2^53 + 1 becomes 2^53.
            switch (plc)
            {
                case sinsegye.acpsharp.plcopen.USINT value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.UINT value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.UDINT value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.ULINT value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.SINT value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.INT value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.DINT value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.LINT value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.WORD value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.DWORD value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.LWORD value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.REAL value:
                    result = value.Value;
                    break;
                case sinsegye.acpsharp.plcopen.LREAL value:
                    result = value.Value;
                    break;
                // BOOL, STRING and any type not listed above end up here, so Session handles BOOL
                // and STRING before calling this method.
                default:
                    error = "Unsupported data type";
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Initialize the mapping.
        /// </summary>
        private void InitCommandMaps()
        {
            // Both maps are rebuilt from scratch on every successful load, so entries from an
            // earlier load do not carry over.
            cmdByCode = new Dictionary<string, WriteConfig>();
            cmdByNum = new Dictionary<int, WriteConfig>();
            foreach (WriteConfig cmdItem in config.WriteConfigs)
            {
                // Only positive command numbers are mapped, and on a duplicate number the first
                // entry wins.
                if (cmdItem.CmdNum > 0 && !cmdByNum.ContainsKey(cmdItem.CmdNum))
                {
                    cmdByNum.Add(cmdItem.CmdNum, cmdItem);
                }

                // Entries with an empty code are skipped, and on a duplicate code the first entry
                // is kept, so SendCommand never reaches later entries with that code.
                if (!string.IsNullOrEmpty(cmdItem.CmdCode) && !cmdByCode.ContainsKey(cmdItem.CmdCode))
                {
                    cmdByCode.Add(cmdItem.CmdCode, cmdItem);
                }
            }
        }
    }
}
