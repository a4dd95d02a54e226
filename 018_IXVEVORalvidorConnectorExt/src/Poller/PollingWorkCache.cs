/*
 * Replaces the stored polling work and per-device polling state with the contents of a new batch
 * of polling instructions. SaveAsync clears the touched flag on every state record, notes whether
 * the work repository was empty, deletes all work, and then sends each Discovery, AR or
 * MultivendorSupply instruction to a deserializer for its type. Each of those saves one work
 * record and one state record per device. Afterwards, untouched state records are deleted. A new
 * start time is spread out at random only when the work repository was empty before this pass.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Api.Proxy.Poller;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class PollingWorkCache : IPollingWorkRepository
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(nameof(PollingWorkCache), typeof(PollingWorkCache));

        private readonly IDevicePollingStateRepository devicePollingStateRepository;
        private readonly IDevicePollingWorkRepository deviceWorkRepository;
        private readonly ICloudProxyData cloudProxyData;
        /// <summary>
        /// One static generator is shared by all instances and used only to pick random spread
        /// offsets in ApplySpreadAdjustment.
        /// </summary>
        private static Random random = new Random();

        public PollingWorkCache(
            IDevicePollingStateRepository devicePollingStateRepository,
            IDevicePollingWorkRepository deviceWorkRepository,
            ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(devicePollingStateRepository, "pollingStateRepository");
            Guard.ArgumentNotNull(deviceWorkRepository, nameof(deviceWorkRepository));
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));

            this.devicePollingStateRepository = devicePollingStateRepository;
            this.deviceWorkRepository = deviceWorkRepository;
            this.cloudProxyData = cloudProxyData;
        }

        public async Task SaveAsync(IEnumerable<PollingInstruction> pollingInstructions, bool resetState)
        {
            // For a null batch, the null-conditional Count gives null instead of throwing, so the
            // log line runs either way. Count walks the whole sequence.
            Tracer.InfoMsg("SaveAsync - started saving {0} polling instructions, resetState={1}.", null, pollingInstructions?.Count().ToString(), resetState.ToString());

            await this.SavePollingWorkAsync(pollingInstructions, resetState);

            Tracer.InfoMsg("SaveAsync - finished saving {0} polling instructions, resetState={1}.", null, pollingInstructions?.Count().ToString(), resetState.ToString());
        }

        private async Task SavePollingWorkAsync(IEnumerable<PollingInstruction> pollingInstructions, bool resetState)
        {
            // Touched flags must be cleared before any state is saved, and untouched records are
            // deleted only after every save. This order lets the state repository's save calls
            // decide which per-device states are kept.
            await this.devicePollingStateRepository.SetAllTouchedStatesAsync(false);

            // This is read before DeleteAllAsync, so it describes the repository as it was before
            // this pass. That is what allows start-time spreading only when no work existed yet.
            bool workRepositoryIsEmpty = this.deviceWorkRepository.IsEmpty;

            await this.deviceWorkRepository.DeleteAllAsync();

            // A null batch still clears all work and then runs the untouched-state cleanup below.
            if (pollingInstructions != null)
            {
                foreach (PollingInstruction pollingInstruction in pollingInstructions)
                {
                    // Only the three types that SaveDevicePollingWorkItemAsync handles pass this
                    // check. Any other instruction type is skipped silently and never reaches that
                    // method's throwing default branch.
                    if (pollingInstruction.PollingInstructionType == PollingInstructionType.Discovery ||
                        pollingInstruction.PollingInstructionType == PollingInstructionType.AR ||
                        pollingInstruction.PollingInstructionType == PollingInstructionType.MultivendorSupply)
                    {
                        await this.SaveDevicePollingWorkItemAsync(pollingInstruction, resetState, workRepositoryIsEmpty);
                    }
                }
            }

            // Runs only if every instruction saved without throwing. An ArgumentException from a
            // failed deserialization stops the loop, and this cleanup is skipped.
            await this.devicePollingStateRepository.DeleteUntouchedRecordsAsync();
        }

        private async Task SaveDevicePollingWorkItemAsync(PollingInstruction pollingInstruction, bool resetState, bool workRepositoryIsEmpty)
        {
            Guard.ArgumentNotNull(pollingInstruction, nameof(pollingInstruction));
            // PollingData is the serialized payload that each type-specific method deserializes,
            // so a null payload is rejected before dispatch.
            Guard.ArgumentNotNull(pollingInstruction.PollingData, "pollingInstruction.PollingData");

            // Each case deserializes PollingData into a different payload type. The instruction
            // type must match the payload shape, or deserialization returns null and an
            // ArgumentException follows.
            switch (pollingInstruction.PollingInstructionType)
            {
                case PollingInstructionType.Discovery:
                    await this.SaveDevicePollingWorkItem(pollingInstruction, resetState, workRepositoryIsEmpty);
                    break;

                case PollingInstructionType.MultivendorSupply:
                    await this.SaveMultivendorDevicePollingWorkItem(pollingInstruction, resetState, workRepositoryIsEmpty);
                    break;

                case PollingInstructionType.AR:
                    await this.SaveARPollingWorkItem(pollingInstruction, resetState, workRepositoryIsEmpty);
                    break;

                default:
                    throw new NotImplementedException("PollingIntructionType " + pollingInstruction.PollingInstructionType + " not implemented");
            }
        }

        private async Task SaveDevicePollingWorkItem(PollingInstruction pollingInstruction, bool resetState, bool workRepositoryIsEmpty)
        {
            var devicePollingData = GenericDeserializationUtility.DeserializeAs<DevicePollingData>(pollingInstruction.PollingData);
            if (devicePollingData == null)
            {
                throw new ArgumentException("Expected a device polling instruction.");
            }

            // An instruction with no devices is logged and skipped entirely, so no work record is
            // saved for its DevicePollingWorkId.
            if (devicePollingData.DeviceIds == null || !devicePollingData.DeviceIds.Any())
            {
                Tracer.WarningMsg("SaveDevicePollingWorkItemAsync: device list in polling instruction is either null or empty. DevicePollingWorkId={0}",
                                null,
                                devicePollingData.DevicePollingWorkId);
                return;
            }

            // The work record is saved before its device states, so every state saved in this loop
            // has a matching work entry.
            await this.deviceWorkRepository.SaveAsync(new DevicePollingWork(devicePollingData.DevicePollingWorkId, pollingInstruction.IntervalInSeconds, devicePollingData.ConfigItems, pollingInstruction.CorrelationData));

            foreach (long deviceId in devicePollingData.DeviceIds)
            {
                var state = new DevicePollingState(devicePollingData.DevicePollingWorkId, deviceId, pollingInstruction.IntervalInSeconds);
                // NextPollingTime is replaced with a possibly shifted value before the state is
                // saved, so the offset is what gets stored.
                state.NextPollingTime = this.ApplySpreadAdjustment(state, workRepositoryIsEmpty);
                await this.devicePollingStateRepository.SaveAsync(state, resetState);
            }

            Tracer.InfoMsg("SaveDevicePollingWorkItem saved info for {0} deviceIds", null, devicePollingData.DeviceIds.Count().ToString());
        }

        private DateTime? ApplySpreadAdjustment(DevicePollingState state, bool workRepositoryIsEmpty)
        {
            // The spread applies only on the first load into an empty work repository and only
            // when the configured interval is non-zero. Otherwise the state's own time is returned
            // unchanged.
            TimeSpan spread = this.cloudProxyData.InitialPollingSpreadInterval;

            if (!workRepositoryIsEmpty || spread.Equals(TimeSpan.Zero))
            {
                return state.NextPollingTime;
            }

            var retVal = state.NextPollingTime;
            // NextDouble gives a value in [0, 1), so the offset falls in [0, spread). For example,
            // a 10-minute spread (600,000 ms) and a draw of 0.25 give 150,000 ms, which delays
            // this device's first poll by 2.5 minutes.
            TimeSpan offset = TimeSpan.FromMilliseconds(spread.TotalMilliseconds * PollingWorkCache.random.NextDouble());
            // When NextPollingTime is null, the lifted DateTime? addition returns null and no
            // offset is applied.
            return retVal + offset;
        }

        private async Task<long?> SaveMultivendorDevicePollingWorkItem(PollingInstruction pollingInstruction, bool resetState, bool workRepositoryIsEmpty)
        {
            // Multivendor instructions carry per-device request objects instead of a plain id
            // list, and each request supplies the DeviceId for its state record.
            var devicePollingData = GenericDeserializationUtility.DeserializeAs<MVDevicePollingData>(pollingInstruction.PollingData);
            if (devicePollingData == null)
            {
                throw new ArgumentException("Expected a device polling instruction.");
            }

            if (devicePollingData.MVDevicePollingRequests == null || !devicePollingData.MVDevicePollingRequests.Any())
            {
                Tracer.WarningMsg("SaveMVDevicePollingWorkItemAsync: device list in polling instruction is either null or empty. ", null);
                return null;
            }

            // Unlike the plain device case, the full request list is passed into the work record
            // along with the config items.
            await this.deviceWorkRepository.SaveAsync(new DevicePollingWork(devicePollingData.MVDevicePollingWorkId, pollingInstruction.IntervalInSeconds, devicePollingData.ConfigItems, pollingInstruction.CorrelationData, devicePollingData.MVDevicePollingRequests));

            foreach (MVDevicePollingRequestData deviceData in devicePollingData.MVDevicePollingRequests)
            {
                var state = new DevicePollingState(devicePollingData.MVDevicePollingWorkId, deviceData.DeviceId, pollingInstruction.IntervalInSeconds);
                state.NextPollingTime = this.ApplySpreadAdjustment(state, workRepositoryIsEmpty);
                await this.devicePollingStateRepository.SaveAsync(state, resetState);
            }

            Tracer.InfoMsg("SaveMultivendorDevicePollingWorkItem saved info", null);

            return devicePollingData.MVDevicePollingWorkId;
        }

        private async Task<long?> SaveARPollingWorkItem(PollingInstruction pollingInstruction, bool resetState, bool workRepositoryIsEmpty)
        {
            ARPollingData arPollingData = GenericDeserializationUtility.DeserializeAs<ARPollingData>(pollingInstruction.PollingData);
            if (arPollingData == null)
            {
                throw new ArgumentException("Expected a device polling instruction.");
            }

            // AR instructions are rejected without config items before the device list is checked,
            // so either condition alone skips saving.
            if (!arPollingData.HasConfigItems())
            {
                Tracer.WarningMsg("SaveARPollingWorkItem: AR Polling request missing config items. ", null);
                return null;
            }

            if (arPollingData.DeviceIds == null || !arPollingData.DeviceIds.Any())
            {
                Tracer.WarningMsg("SaveARPollingWorkItem: device list in polling instruction is either null or empty. ", null);
                return null;
            }

            // The whole deserialized AR payload goes into the work record instead of separate
            // config items.
            await this.deviceWorkRepository.SaveAsync(new DevicePollingWork(arPollingData.DevicePollingWorkId, pollingInstruction.IntervalInSeconds, pollingInstruction.CorrelationData, arPollingData));

            foreach (long deviceId in arPollingData.DeviceIds)
            {
                var state = new DevicePollingState(arPollingData.DevicePollingWorkId, deviceId, pollingInstruction.IntervalInSeconds);
                state.NextPollingTime = this.ApplySpreadAdjustment(state, workRepositoryIsEmpty);
                await this.devicePollingStateRepository.SaveAsync(state, resetState);
            }

            Tracer.InfoMsg("SaveARPollingWorkItem saved for {0} devices", null, arPollingData.DeviceIds.Count().ToString());

            return arPollingData.DevicePollingWorkId;
        }
    }
}
