/*
 * Keeps a tree of printer status values (power, one material slot, device info, firmware and
 * connectable state, three error notifications) and exposes a built snapshot of it as Root.
 * UpdateLeafNodeByAd fills fields from advertisement data. RequestUpdate starts a thread that
 * holds a lock on this object, sends commands through the printer's connection module with
 * retries, and then rebuilds Root. Per-node cancel flags in a concurrent map, keyed by dotted node
 * ids, let CancelUpdate stop pending retries for one field or a subtree; each new request clears
 * the flags of the subtree it covers. Notification nodes change only through
 * MarkNotificationIsRemoved.
 */
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Status;
using XT3000PrinterLibrary.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using XT3000PrinterLibrary.Printers.BleAd;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Printers.BleAd.enums;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Commands.ParameterData;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Subclasses supply SetNotify; the node tree and all request, cancel and advertisement logic
    /// live here.
    /// </summary>
    public abstract class LanrotorAbstractStatus : IStatus
    {
        /// <summary>
        /// The printer whose ConnectionModule carries every request command, and whose Name and
        /// Address appear in the not-connected warning.
        /// </summary>
        public LanrotorAbstractPrinter Printer;
        /// <summary>
        /// Each Id constant is one path segment, and nodes below root get ids joined with dots. The
        /// root's id is "root" but the battery field's id is "power.battery_percentage", and those
        /// full ids are what FindNodeById and the cancel map use.
        /// </summary>
        public const string IdRoot = "root";
        protected StatusMapBuilder root;

        public const string IdPower = "power";
        public const string IdBatteryPercentage = "battery_percentage";
        public const string IdPowerConnected = "power_connected"; // true: connected , false : disconnected
        public const string IdBatteryType = "battery_type";
        protected StatusMapBuilder power;
        /// <summary>
        /// The type argument of a field builder must match the value type passed to the generic
        /// update methods exactly, or the write is silently skipped; batteryPercentage is only
        /// written with a decimal?.
        /// </summary>
        protected StatusFieldBuilder<decimal?> batteryPercentage;
        protected StatusFieldBuilder<bool?> powerConnected;
        protected StatusFieldBuilder<string> batteryType;

        public const string IdMaterials = "materials";
        public const string IdLanrariaMaterial = "lanraria_material";
        public const string IdPaperType = "paper_type";
        public const string IdPaperWidth = "paper_width";
        public const string IdPaperColor = "paper_color";
        public const string IdRibbonColor = "ribbon_color";
        /// <summary>
        /// An array node holding the single lanrariaMaterial map, whose children also include the
        /// order number, precut flag and remaining material declared below.
        /// </summary>
        protected StatusArrayBuilder materials;
        protected StatusMapBuilder lanrariaMaterial;
        protected StatusFieldBuilder<MaterialTypeEnum> paperType;
        protected StatusFieldBuilder<float> paperWidth;
        protected StatusFieldBuilder<MaterialColorEnum> paperColor;
        protected StatusFieldBuilder<MaterialColorEnum> ribbonColor;

        public const string IdOrderNumber = "order_number";
        public const string IdIsPrecut = "is_precut";
        public const string IdMaterialLeft = "material_left";

        protected StatusFieldBuilder<string> orderNumber;
        protected StatusFieldBuilder<bool?> isPrecut;
        protected StatusFieldBuilder<int?> materialLeft;

        public const string IdInfo = "info";
        public const string IdModelName = "model_name";
        public const string IdSerialNumber = "serial_number";
        /// <summary>
        /// These info and status builders are private, so only this class reaches them, unlike the
        /// protected builders.
        /// </summary>
        private readonly StatusMapBuilder info;
        private readonly StatusFieldBuilder<string> modelName;
        private readonly StatusFieldBuilder<string> serialNumber;

        public const string IdStatus = "status";
        public const string IdFirmwareVersion = "firmware_version";
        public const string IdIsConnectable = "is_connectable";
        private readonly StatusMapBuilder status;
        private readonly StatusFieldBuilder<string> firmwareVersion;
        private readonly StatusFieldBuilder<bool?> isConnectable;

        public const string IdNotifications = "notifications";
        public const string IdErrorTrayIsOpen = "tray_is_open";
        public const string IdErrorMaterialInvalid = "material_invalid";
        public const string IdErrorScissor = "scissor_error";
        /// <summary>
        /// Array of three bool? notification fields, each carrying priority, message code, message
        /// text and resource key properties.
        /// </summary>
        protected StatusArrayBuilder notifications;
        protected StatusFieldBuilder<bool?> trayIsOpen;
        protected StatusFieldBuilder<bool?> scissorError;
        protected StatusFieldBuilder<bool?> materialInvalid;

        /// <summary>
        /// Reassigned with the result of root.Build at the end of construction and on each
        /// PublishChanges call.
        /// </summary>
        public IStatusMap Root { get; set; }
        /// <summary>
        /// Raised from the request worker thread when an update throws, so handlers run on that
        /// thread, not on the caller of RequestUpdate.
        /// </summary>
        public EventHandler<Exception> RequestUpdateError { get; set; }

        /// <summary>
        /// The fourteen value fields that requests can refresh; map, array and notification nodes
        /// are left out.
        /// </summary>
        public List<StatusNodeBuilder> LeafNodes { get; set; }
        /// <summary>
        /// All twenty nodes from root through the power, materials, info and status branches;
        /// notification nodes are absent, so looking up their ids returns null.
        /// </summary>
        public List<StatusNodeBuilder> AllNodes { get; set; }
        /// <summary>
        /// Cancel flag per node id, true once CancelUpdate has covered that node. CancelUpdate
        /// writes it on the caller's thread while retry loops read it on worker threads, which the
        /// concurrent dictionary allows.
        /// </summary>
        public ConcurrentDictionary<string, bool> RequestNodeCanceledMap { get; set; }

        /// <summary>
        /// Builds the tree top-down, then fills the node lists and cancel map, and builds Root last
        /// so the first snapshot already has the notifications marked removed.
        /// </summary>
        public LanrotorAbstractStatus(LanrotorAbstractPrinter printer)
        {
            Printer = printer;

            root = new StatusMapBuilder(IdRoot);

            // power
            power = new StatusMapBuilder(IdPower, true);
            root.AddNode(IdPower, power);
            // Join gives the field the id "power.battery_percentage", while AddNode keys it under
            // the short name "battery_percentage".
            power.AddNode(IdBatteryPercentage, batteryPercentage = new StatusFieldBuilder<decimal?>(Join(IdPower, IdBatteryPercentage), true));
            power.AddNode(IdPowerConnected, powerConnected = new StatusFieldBuilder<bool?>(Join(IdPower, IdPowerConnected), true));
            power.AddNode(IdBatteryType, batteryType = new StatusFieldBuilder<string>(Join(IdPower, IdBatteryType), true));


            // materials
            materials = new StatusArrayBuilder(IdMaterials);
            // Its id "materials.lanraria_material" begins with "materials.", so a subtree request
            // or cancel on "materials" also reaches this map and all seven fields below it.
            lanrariaMaterial = new StatusMapBuilder(Join(IdMaterials, IdLanrariaMaterial));
            // The materials array holds exactly one map here, so every material field lives under
            // "materials.lanraria_material".
            materials.AddNode(lanrariaMaterial); // only create one material for cut & ribbon by default

            root.AddNode(IdMaterials, materials);
            lanrariaMaterial.AddNode(IdPaperType, paperType = new StatusFieldBuilder<MaterialTypeEnum>(Join(IdMaterials, IdLanrariaMaterial, IdPaperType), false));
            lanrariaMaterial.AddNode(IdPaperWidth, paperWidth = new StatusFieldBuilder<float>(Join(IdMaterials, IdLanrariaMaterial, IdPaperWidth), false));
            lanrariaMaterial.AddNode(IdPaperColor, paperColor = new StatusFieldBuilder<MaterialColorEnum>(Join(IdMaterials, IdLanrariaMaterial, IdPaperColor), false));
            lanrariaMaterial.AddNode(IdRibbonColor, ribbonColor = new StatusFieldBuilder<MaterialColorEnum>(Join(IdMaterials, IdLanrariaMaterial, IdRibbonColor), false));
            lanrariaMaterial.AddNode(IdOrderNumber, orderNumber = new StatusFieldBuilder<string>(Join(IdMaterials, IdLanrariaMaterial, IdOrderNumber), true));
            lanrariaMaterial.AddNode(IdIsPrecut, isPrecut = new StatusFieldBuilder<bool?>(Join(IdMaterials, IdLanrariaMaterial, IdIsPrecut), true));
            lanrariaMaterial.AddNode(IdMaterialLeft, materialLeft = new StatusFieldBuilder<int?>(Join(IdMaterials, IdLanrariaMaterial, IdMaterialLeft), true));

            // info
            info = new StatusMapBuilder(IdInfo, false);
            root.AddNode(IdInfo, info);
            info.AddNode(IdModelName, modelName = new StatusFieldBuilder<string>(Join(IdInfo, IdModelName), false));
            info.AddNode(IdSerialNumber, serialNumber = new StatusFieldBuilder<string>(Join(IdInfo, IdSerialNumber), false));

            // status
            status = new StatusMapBuilder(IdStatus, false);
            root.AddNode(IdStatus, status);
            status.AddNode(IdFirmwareVersion, firmwareVersion = new StatusFieldBuilder<string>(Join(IdStatus, IdFirmwareVersion), false));
            status.AddNode(IdIsConnectable, isConnectable = new StatusFieldBuilder<bool?>(Join(IdStatus, IdIsConnectable), true));

            // notifications
            notifications = new StatusArrayBuilder(IdNotifications, true);
            root.AddNode(IdNotifications, notifications);
            int priority_tray_is_open = 0x08, code_tray_is_open = 123;        //run time message priority 8 , error code 123, please update this number if you are going to insert error
            int priority_material_invalid = 0x09, code_material_invalid = 124; //run time message priority 9 , error code 124, please update this number if you are going to insert error
            int priority_scissor_error = 0x0A, code_scissor_error = 125;                //run time message priority 10 , error code 125, please update this number if you are going to insert error

            (trayIsOpen = new StatusFieldBuilder<bool?>(Join(IdNotifications, IdErrorTrayIsOpen), true))
                .AddProperty("priority", priority_tray_is_open)
                .AddProperty("message_code", code_tray_is_open)
                .AddProperty("message", "Printer tray is open, insert material and close tray to continue printing")
                .AddProperty("message_res","lanraria.status.notifications.tray_is_open");
            notifications.AddNode(trayIsOpen);
            // Each notification starts removed; MarkNotificationIsRemoved later shows or hides it.
            trayIsOpen.SetRemoved(true);
            (materialInvalid = new StatusFieldBuilder<bool?>(Join(IdNotifications, IdErrorMaterialInvalid), true))
                .AddProperty("priority", priority_material_invalid)
                .AddProperty("message_code", code_material_invalid)
                .AddProperty("message", "Material is invalid, insert material and close tray to continue printing")
                .AddProperty("message_res","lanraria.status.notifications.material_invalid");
            notifications.AddNode(materialInvalid);
            materialInvalid.SetRemoved(true);
            (scissorError = new StatusFieldBuilder<bool?>(Join(IdNotifications, IdErrorScissor), true))
                .AddProperty("priority", priority_scissor_error)
                .AddProperty("message_code", code_scissor_error)
                .AddProperty("message", "Scissor is error")
                .AddProperty("message_res","lanraria.status.notifications.scissor_error");
            notifications.AddNode(scissorError);
            scissorError.SetRemoved(true);

            // Init LeafNodes and AllNodes
            InitLeafNodes();
            InitAllNodes();
            RestoreStatusValues();
            Root = root.Build(false) as IStatusMap;
        }

        /// <summary>
        /// The order here is the order in which a root or subtree request refreshes the fields, one
        /// command sequence at a time.
        /// </summary>
        private void InitLeafNodes()
        {
            LeafNodes = new List<StatusNodeBuilder>();
            LeafNodes.Add(powerConnected);
            LeafNodes.Add(batteryPercentage);
            LeafNodes.Add(batteryType);
            LeafNodes.Add(paperType);
            LeafNodes.Add(paperWidth);
            LeafNodes.Add(paperColor);
            LeafNodes.Add(ribbonColor);
            LeafNodes.Add(orderNumber);
            LeafNodes.Add(isPrecut);
            LeafNodes.Add(materialLeft);
            LeafNodes.Add(modelName);
            LeafNodes.Add(serialNumber);
            LeafNodes.Add(firmwareVersion);
            LeafNodes.Add(isConnectable);
        }

        private void InitAllNodes()
        {
            AllNodes = new List<StatusNodeBuilder>();
            // The cancel map is recreated here, so it holds exactly the nodes in AllNodes whose
            // isNotifiable is not true.
            RequestNodeCanceledMap = new ConcurrentDictionary<string, bool>();
            // all
            AllNodes.Add(root);
            AllNodes.Add(power);
            AllNodes.Add(powerConnected);
            AllNodes.Add(batteryPercentage);
            AllNodes.Add(batteryType);
            AllNodes.Add(materials);
            AllNodes.Add(lanrariaMaterial);
            AllNodes.Add(paperType);
            AllNodes.Add(paperWidth);
            AllNodes.Add(paperColor);
            AllNodes.Add(ribbonColor);
            AllNodes.Add(orderNumber);
            AllNodes.Add(isPrecut);
            AllNodes.Add(materialLeft);
            AllNodes.Add(info);
            AllNodes.Add(modelName);
            AllNodes.Add(serialNumber);
            AllNodes.Add(status);
            AllNodes.Add(firmwareVersion);
            AllNodes.Add(isConnectable);
            // canceled request
            foreach (var item in AllNodes)
            {
                // A null isNotifiable counts as not notifiable here, so such nodes get a flag too;
                // all flags start false.
                if (item.isNotifiable != true)
                {
                    RequestNodeCanceledMap.TryAdd(item.id, false);
                }
            }
        }

        /// <summary>
        /// Sets all three notifications removed again before the first Build; the constructor
        /// already did the same for each.
        /// </summary>
        private void RestoreStatusValues()
        {
            trayIsOpen.SetRemoved(true);
            materialInvalid.SetRemoved(true);
            scissorError.SetRemoved(true);
        }

        /// <summary>
        /// For example, Join("materials", "lanraria_material", "paper_type") returns
        /// "materials.lanraria_material.paper_type".
        /// </summary>
        private string Join(params string[] ids)
        {
            return string.Join(".", ids);
        }

        /// <summary>
        /// Nodes whose isNotifiable is true are skipped by every request and cancel path in this
        /// class.
        /// </summary>
        public abstract bool SetNotify(string id, bool notify);

        /// <summary>
        /// Stops retries already running for the node or its subtree; a later RequestUpdate
        /// covering the same nodes clears the flags before it starts. Returns false for ids not in
        /// AllNodes and for notifiable nodes.
        /// </summary>
        public bool CancelUpdate(string id)
        {
            return MarkRequestCanceled(id, true);
        }

        /// <summary>
        /// make if request is canceled or not
        /// </summary>
        /// <param name="id">notifiable node id</param>
        /// <param name="isCanceled"></param>
        /// <returns></returns>
        private bool MarkRequestCanceled(string id, bool isCanceled)
        {
            // Notification ids and unknown ids are not found here and fall to the false branch.
            var node = FindNodeById(id);
            if (node != null && node.isNotifiable != true)
            {
                try
                {
                    // Root needs no prefix test: every flag in the map is set.
                    if (id == IdRoot)
                    {
                        // all
                        foreach (var item in RequestNodeCanceledMap)
                        {
                            // TryUpdate only changes a key whose current value is the opposite
                            // flag, so flags already at the target stay as they are. Enumerating a
                            // ConcurrentDictionary while updating it does not throw.
                            RequestNodeCanceledMap.TryUpdate(item.Key, isCanceled, !isCanceled);
                        }
                    }
                    else if (node.GetType() == typeof(StatusMapBuilder) || node.GetType() == typeof(StatusArrayBuilder))
                    {
                        // all children nodes
                        foreach (var item in RequestNodeCanceledMap)
                        {
                            // "power" selects "power.battery_percentage" and every other id under it.
                            if (item.Key.StartsWith(node.id + "."))
                            {
                                // The trailing dot stops a sibling id such as "powerX" from
                                // matching "power"; the map or array node's own flag is not
                                // changed.
                                RequestNodeCanceledMap.TryUpdate(item.Key, isCanceled, !isCanceled);
                            }
                        }
                    }
                    else if (node.isNotifiable == false)
                    {
                        // single node
                        RequestNodeCanceledMap.TryUpdate(node.id, isCanceled, !isCanceled);
                    }
                    // True whenever the node was found and is not notifiable, even if no flag
                    // changed, as for a node whose isNotifiable is null.
                    return true;
                }
                catch (Exception e)
                {
                    // A failure while updating flags is logged and reported as false rather than
                    // thrown.
                    Logger.Error(e.ToString());
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private void OnRequestUpdateError(Exception e)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var handler = RequestUpdateError;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Runs on its own thread per request; the object argument is the id given to
        /// RequestUpdate.
        /// </summary>
        private void WorkThreadForRequestUpdate(Object Id)
        {
            try
            {
                var id = (string)Id;
                StatusNodeBuilder node = FindNodeById(id);
                // Unknown and notifiable ids end the thread silently, with no error event.
                if (node != null && node.isNotifiable != true)
                {
                    // Locking this object makes worker threads started by RequestUpdate take turns
                    // sending commands and rebuilding Root.
                    lock (this)
                    {
                        // When the printer is not connected, nothing is requested or published and
                        // only a warning is logged.
                        if (Printer.ConnectionModule.IsConnected)
                        {
                            // Clearing the cancel flags first lets a new request run even for
                            // nodes an earlier CancelUpdate stopped.
                            MarkRequestCanceled(id, false);
                            UpdateRequestNodes(id, node);
                            // Reached only if no update threw. Fields whose retries ran out keep
                            // their old values, and the rest are published.
                            PublishChanges();
                        }
                        else
                        {
                            Logger.Warn("Can not connect to the Printer:" + Printer.Name + "," + Printer.Address);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a command, is logged and passed to
                // RequestUpdateError; Root is not rebuilt in that case.
                Logger.Error(e.ToString());
                OnRequestUpdateError(e);
            }
        }

        /// <summary>
        /// Returns true at once, before any command is sent. Results show up in Root after the
        /// thread publishes, and failures appear only through RequestUpdateError or the log.
        /// </summary>
        public bool RequestUpdate(string id)
        {
            // One new thread per call; many calls wait on the lock inside the worker.
            System.Threading.Thread workThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(WorkThreadForRequestUpdate));
            workThread.Start(id);
            return true;
        }

        /// <summary>
        /// Shows (isRemoved false) or hides (true) one notification by its dotted id; any other id
        /// is ignored.
        /// </summary>
        public void MarkNotificationIsRemoved(string id, bool isRemoved)
        {
            switch (id)
            {
                case IdNotifications + "." + IdErrorTrayIsOpen:
                    // Only acts when the node is notifiable; otherwise the call does nothing.
                    if (trayIsOpen.isNotifiable == true)
                    {
                        Logger.Info("trayIsOpen set Removed " + isRemoved);
                        // The stored value is the inverse of isRemoved, so a shown notification
                        // holds true and a hidden one false, stamped with the current time.
                        trayIsOpen.SetValue(!isRemoved).SetLastSyncTime(DataTransferHelper.GetTimestamp());
                        trayIsOpen.SetRemoved(isRemoved);
                    }
                    break;
                case IdNotifications + "." + IdErrorMaterialInvalid:
                    if (materialInvalid.isNotifiable == true)
                    {
                        Logger.Info("materialInvalid set Removed " + isRemoved);
                        materialInvalid.SetValue(!isRemoved).SetLastSyncTime(DataTransferHelper.GetTimestamp());
                        materialInvalid.SetRemoved(isRemoved);
                    }
                    break;
                case IdNotifications + "." + IdErrorScissor:
                    if (scissorError.isNotifiable == true)
                    {
                        Logger.Info("scissorError set Removed " + isRemoved);
                        scissorError.SetValue(!isRemoved).SetLastSyncTime(DataTransferHelper.GetTimestamp());
                        scissorError.SetRemoved(isRemoved);
                    }
                    break;
            }
        }

        public void PublishChanges()
        {
            // Builds with true, where construction built with false. UpdateLeafNodeByAd does not
            // call this itself.
            Root = root.Build(true) as IStatusMap;
        }


        /// <summary>
        /// Same three-way split as MarkRequestCanceled: root refreshes every leaf, a map or array
        /// refreshes the leaves under its id prefix, and a field refreshes itself. Only nodes whose
        /// isNotifiable is exactly false are touched.
        /// </summary>
        private void UpdateRequestNodes(string id, StatusNodeBuilder node)
        {
            if (id == IdRoot)
            {
                foreach (var leafNode in LeafNodes)
                {
                    if (leafNode.isNotifiable == false)
                    {
                        UpdateLeafNodeByRequest(leafNode);
                    }
                }
            }
            else if (node.GetType() == typeof(StatusMapBuilder) || node.GetType() == typeof(StatusArrayBuilder))
            {
                foreach (var leafNode in LeafNodes)
                {
                    // Node id "materials" matches all seven material fields, but the request
                    // switch handles only paper type, width and colors. A "power" request matches
                    // fields that switch ignores entirely.
                    if (leafNode.id.StartsWith(node.id + ".") && leafNode.isNotifiable == false)
                    {
                        UpdateLeafNodeByRequest(leafNode);
                    }
                }
            }
            else if (node.isNotifiable == false)
            {
                UpdateLeafNodeByRequest(node);
            }
        }

        /// <summary>
        /// Maps each advertisement-fed field id to its value in the advertisement data; fields not
        /// listed, such as paper type or model name, are left unchanged.
        /// </summary>
        public void UpdateLeafNodeByAd(StatusNodeBuilder leafNode, AdCustomData adCustomData)
        {
            var nodeId = leafNode.id;
            switch (nodeId)
            {
                case IdPower + "." + IdBatteryPercentage:
                    // The casts make T the nullable type the builder was declared with; without
                    // them the type check in the generic overload would skip the write.
                    UpdateLeafNodeByAd(leafNode, adCustomData, (decimal?)adCustomData.PowerStatus.BatteryCapacity);
                    break;
                case IdPower + "." + IdPowerConnected:
                    UpdateLeafNodeByAd(leafNode, adCustomData, (bool?)adCustomData.PowerStatus.AdapterInUse);
                    break;
                case IdPower + "." + IdBatteryType:
                    // A dry battery wins when both flags are set; with neither flag set, the value
                    // is the name of NoBattery.
                    UpdateLeafNodeByAd(leafNode, adCustomData, adCustomData.PowerStatus.DryBatteryInUse ? BatteryEnum.DryBattery.ToString() : adCustomData.PowerStatus.LiBatteryInUse ? BatteryEnum.LiBattery.ToString() : BatteryEnum.NoBattery.ToString());
                    break;
                case IdMaterials + "." + IdLanrariaMaterial + "." + IdOrderNumber:
                    UpdateLeafNodeByAd(leafNode, adCustomData, adCustomData.ArtNoStatus.ArtNo);
                    break;
                case IdMaterials + "." + IdLanrariaMaterial + "." + IdIsPrecut:
                    UpdateLeafNodeByAd(leafNode, adCustomData, (bool?)adCustomData.MaterialLeftStatus.IsDieCuttingLabel);
                    break;
                case IdMaterials + "." + IdLanrariaMaterial + "." + IdMaterialLeft:
                    UpdateLeafNodeByAd(leafNode, adCustomData, (int?)adCustomData.MaterialLeftStatus.Length);
                    break;
                case IdStatus + "." + IdIsConnectable:
                    UpdateLeafNodeByAd(leafNode, adCustomData, (bool?)adCustomData.IsConnectable);
                    break;
            }
        }

        /// <summary>
        /// update leaf node by request
        /// </summary>
        /// <param name="leafNode"></param>
        public void UpdateLeafNodeByRequest(StatusNodeBuilder leafNode)
        {
            // Only nodes in the cancel map are handled; a canceled node returns before any command
            // is sent.
            if (RequestNodeCanceledMap.ContainsKey(leafNode.id))
            {
                var isRequestCanceled = RequestNodeCanceledMap[leafNode.id];
                if (isRequestCanceled)
                {
                    return;
                }
                // The retry budget: with a count of N, at most N commands are sent for the field.
                int tries = Global.REQUEST_FAIL_RETRY_COUNT;
                // Only the seven fields read by command appear here. Power fields, order number,
                // precut, material left and connectable are left to advertisement data.
                switch (leafNode.id)
                {
                    case IdMaterials + "." + IdLanrariaMaterial + "." + IdPaperType:
                        // The result starts equal to the invalid value, so the retry loop sends at
                        // least one command when the count is above zero. A missing reply falls
                        // back to the invalid value and counts as a failure.
                        RequestAndUpdate(MaterialTypeEnum.Invalid, MaterialTypeEnum.Invalid, tries, leafNode, IdPaperType, () => RequestDT()?.LabelType ?? MaterialTypeEnum.Invalid);
                        break;
                    case IdMaterials + "." + IdLanrariaMaterial + "." + IdPaperColor:
                        RequestAndUpdate(MaterialColorEnum.Invalid, MaterialColorEnum.Invalid, tries, leafNode, IdPaperColor, () => RequestDT()?.PaperColor ?? MaterialColorEnum.Invalid);
                        break;
                    case IdMaterials + "." + IdLanrariaMaterial + "." + IdRibbonColor:
                        RequestAndUpdate(MaterialColorEnum.Invalid, MaterialColorEnum.Invalid, tries, leafNode, IdRibbonColor, () => RequestDT()?.RibbColor ?? MaterialColorEnum.Invalid);
                        break;
                    case IdMaterials + "." + IdLanrariaMaterial + "." + IdPaperWidth:
                        // A paper width of exactly 0 is treated as a failed read and retried.
                        RequestAndUpdate(0f, 0f, tries, leafNode, IdPaperWidth, () => Request(new GeneralCommand(CommandConstant.COMMAND_DS))?.DSResponseParse().Width ?? 0f);
                        break;
                    case IdInfo + "." + IdModelName:
                        // Model name and firmware version each send their own WO command, so a
                        // root request issues it twice.
                        RequestAndUpdate("", "", tries, leafNode, IdModelName, () => RequestWO()?.ModelName ?? "");
                        break;
                    case IdStatus + "." + IdFirmwareVersion:
                        RequestAndUpdate("", "", tries, leafNode, IdFirmwareVersion, () => RequestWO()?.Version ?? "");
                        break;
                    case IdInfo + "." + IdSerialNumber:
                        // An empty serial number counts as a failed read, like the other string
                        // fields.
                        RequestAndUpdate("", "", tries, leafNode, IdSerialNumber, () => Request(new GeneralCommand(CommandConstant.COMMAND_PN))?.PNResponseParse().SerialNO ?? "");
                        break;
                }
            }
        }

        /// <summary>
        /// Sends one command through the printer's connection module; null when no reply came.
        /// </summary>
        private LanroTorResponse Request(AbstractCommand command)
        {
            return command.execute(Printer.ConnectionModule);
        }

        /// <summary>
        /// Paper type, paper color and ribbon color each call this, so each sends its own DT
        /// command.
        /// </summary>
        private DTResponse RequestDT()
        {
            return Request(new GeneralCommand(CommandConstant.COMMAND_DT))?.DTResponseParse();
        }

        private WOResponse RequestWO()
        {
            // The two parameter values come from Global; the parsed reply carries both model name
            // and firmware version.
            return Request(new ParameterizedCommand(CommandConstant.COMMAND_WO, new WOParameterData(Global.WO_PARAMETER_HI, Global.WO_PARAMETER_LO)))?.WOResponseParse();
        }

        private void ExecuteUpdateLeafNode<T>(StatusNodeBuilder leafNode, T requestResult, T invalidResult)
        {
            // A null result skips this check and is written as is.
            if (requestResult != null && requestResult.Equals(invalidResult))
            {
                // When called from the worker thread, its catch turns this into a
                // RequestUpdateError event and Root is not rebuilt.
                throw new LanrotorException(LanrotorException.REQUEST_FAILED);
            }
            else
            {
                UpdateLeafNodeByRequest(leafNode, requestResult);
            }
        }

        /// <summary>
        /// The retried command, returning the parsed value or the invalid marker.
        /// </summary>
        private delegate T RequestApiDelegate<T>();

        /// <summary>
        /// Suppose the retry count is 3 and every reply is invalid. The loop logs and sends at
        /// counts 3, 2 and 1 (three commands), then logs at 0 and returns the invalid value without
        /// writing the field. A valid reply on any try ends the loop, and that value is written.
        /// </summary>
        private T RequestAndUpdate<T>(T requestResult, T invalidResult, int tryRequestTimes, StatusNodeBuilder leafNode, string actionName, RequestApiDelegate<T> requestMethod)
        {
            // A null result also ends the loop, since it cannot be compared.
            while (requestResult != null && requestResult.Equals(invalidResult))
            {
                Logger.Info("Get " + actionName + " timeout, Try count left:" + tryRequestTimes);
                if (tryRequestTimes == 0)
                    return invalidResult;
                // Read between tries, so a CancelUpdate from another thread stops the loop before
                // the next command. The indexer relies on the id being in the map, which
                // UpdateLeafNodeByRequest already checked.
                if (RequestNodeCanceledMap[leafNode.id])
                {
                    Logger.Info("Get " + actionName + " has been canceled manually for requesting value of" + leafNode.id);
                    return invalidResult;
                }
                --tryRequestTimes;
                requestResult = requestMethod.Invoke();
            }
            ExecuteUpdateLeafNode(leafNode, requestResult, invalidResult);
            return requestResult;
        }

        private void CheckConnectStatus(string id)
        {
        }

        /// <summary>
        /// Writes the value and current time only when the node was declared with exactly type T; a
        /// mismatch, such as an int for a float field, is skipped with no error.
        /// </summary>
        public void UpdateLeafNodeByRequest<T>(StatusNodeBuilder leafNode, T data)
        {
            if (leafNode is StatusFieldBuilder<T>)
            {
                (leafNode as StatusFieldBuilder<T>).SetValue(data).SetLastSyncTime(DataTransferHelper.GetTimestamp());
            }
        }

        // only update data for single node
        private void UpdateLeafNodeByAd<T>(StatusNodeBuilder leafNode, AdCustomData adCustomData, T data)
        {
            if (leafNode is StatusFieldBuilder<T>)
            {
                // When the advertisement reports its status invalid, the field and its sync time
                // stay as they were.
                if (adCustomData.ErrorStatus.StatusValid)
                {
                    // only update when the status us valid
                    (leafNode as StatusFieldBuilder<T>).SetValue(data).SetLastSyncTime(DataTransferHelper.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Linear search over AllNodes that returns the first node with that id, or null when none
        /// matches.
        /// </summary>
        protected StatusNodeBuilder FindNodeById(string id)
        {
            StatusNodeBuilder statusNode = null;
            foreach (var item in AllNodes)
            {
                if (item.id == id)
                {
                    statusNode = item;
                    break;
                }
            }
            return statusNode;
        }
    }
}
