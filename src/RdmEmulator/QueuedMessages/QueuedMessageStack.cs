/*
 * Holds responses waiting to be fetched through RDM queued-message requests, ordered so that the
 * lowest priority number comes out first. Priority maps each PID to a rank, Push uses that rank to
 * place a new entry or replace an existing one, and Pop removes the head. Items therefore leave in
 * rank order and, within one rank, in arrival order. Push, Pop and ClearQueue take storageLock
 * around the shared list. NullQueuedMessageStack swaps in a queue that never holds anything.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.RdmEmulator.QueuedMessages
{
	public class QueuedMessageStack
	{
		/// <summary>
		/// Kept sorted by ascending priority; each entry pairs the rank computed at push time with
		/// the response.
		/// </summary>
		protected List<(int priority, RdmResponseInfo response)> storage;

		const int DEFAULT_PRIORITY = 100;

		/// <summary>
		/// Returns -1 for PIDs that must not be queued and a fixed rank for the PIDs listed below.
		/// Any PID not defined in RDM_PID, or defined but not listed, gets DEFAULT_PRIORITY.
		/// </summary>
		public virtual int Priority(ushort pid)
		{
			//values between 0 to 99 are reserved for special system messages defined in the standard
			if (Enum.IsDefined(typeof(RDM_PID), pid))
			{
				switch ((RDM_PID)pid)
				{
					//messages that can not be queued
					case RDM_PID.DISC_UNIQUE_BRANCH:
					case RDM_PID.DISC_UN_MUTE:
					case RDM_PID.DISC_MUTE:
					case RDM_PID.QUEUED_MESSAGE:
					case RDM_PID.SUPPORTED_PARAMETERS:
					case RDM_PID.RECORD_SENSOR:
						return -1;

					//device proxying messages
					case RDM_PID.PROXIED_DEVICES:
						return 5;
					case RDM_PID.PROXIED_DEVICE_COUNT: 
						return 6;

					//device information messages
					case RDM_PID.DEVICE_INFO:
						return 10;
					case RDM_PID.DMX_START_ADDRESS:
						return 11;
					case RDM_PID.DMX_PERSONALITY:
						return 12;
					case RDM_PID.IDENTIFY_DEVICE:
						return 13;
					case RDM_PID.DEVICE_LABEL:
					case RDM_PID.ENDPOINT_LABEL:
						return 15;

					//configuration messages
					case RDM_PID.LOCK_STATE:
						return 30;

					//sensor messages
					case RDM_PID.SENSOR_VALUE:
						return 50; 

					//firmware transfer messages
					case RDM_PID.FTC_REQUIREMENTS:
					case RDM_PID.FTC_INITIATE:
					case RDM_PID.FTC_STATE:
					case RDM_PID.FTC_VALIDATE:
					case RDM_PID.FTC_COMMIT:
					case RDM_PID.FTC_TRANSFER:
					case RDM_PID.FTC_CANCEL:
					case RDM_PID.FTC_CAPABILITIES:
					case RDM_PID.FTC_FILELIST:
					case RDM_PID.FTC_FILE_TYPE_DESCRIPTION:
					case RDM_PID.FTC_FILE_DESCRIPTION:
						return 70;

					//dimmer messages
					case RDM_PID.MINIMUM_LEVEL:
					case RDM_PID.MAXIMUM_LEVEL:
						return 71;

					//display control messages
					case RDM_PID.DISPLAY_LEVEL:
						return 75;
					case RDM_PID.DISPLAY_INVERT:
						return 80;

					//endpoint messages
					case RDM_PID.RDM_TRAFFIC_ENABLE:
						return 77;

					default:
						//power and lamp messages
						if (pid >= 0x0400 && pid <= 0x0405)
						{
							return 80;
						}
						//pan and tilt messages
						if (pid >= 0x0600 && pid <= 0x0602)
						{
							return 75;
						}
						break;
				}
			}
			
			return DEFAULT_PRIORITY;
		}

		public int Priority(RdmPayload payload)
		{
			return Priority(payload.PID);
		}


		protected IEmulatedRdmDevice Device { get; }
		protected object storageLock = new object();

		public QueuedMessageStack(IEmulatedRdmDevice host)
		{
			Device = host;
			storage = new List<(int priority, RdmResponseInfo response)>();
		}

		/// <summary>
		/// A negative rank is logged and the response is dropped. Otherwise the walk stops at the
		/// first entry with the same rank, PID and sub-device, which is removed so the new response
		/// takes its place, or at the first entry with a higher rank. Example: with ranks [10, 50,
		/// 100], a new rank-50 response with a different PID stops at index 2, so it lands after
		/// the existing 50.
		/// </summary>
		public virtual void Push(RdmResponseInfo response)
		{
			int priority = Priority(response.ResponsePayload);
			if (priority < 0)
			{
				Device.Log.Error($"Can not queue {response.ToString()}");
			}
			else
			{
				lock (storageLock)
				{
					if (storage.Count == 0)
					{
						storage.Add((priority, response));
					}
					else
					{
						int index = 0;
						foreach (var element in storage)
						{
							if (element.priority == priority && 
								element.response.ResponsePayload.PID == response.ResponsePayload.PID && 
								element.response.SubDevice == response.SubDevice)
							{
								// Removing at index and inserting at the same index afterwards
								// puts the replacement in the old entry's position. Breaking
								// straight away is needed because foreach can not continue over a
								// list that was just changed.
								storage.RemoveAt(index);
								break;
							}
							else if (priority < element.priority)
							{
								break;
							}
							index++;
						}
						storage.Insert(index, (priority, response));
					}
				}
			}
		}

		/// <summary>
		/// An empty queue yields a new status-messages response with ACK for sub-device 0, so the
		/// base stack never returns null.
		/// </summary>
		public virtual RdmResponseInfo Pop()
		{
			lock (storageLock)
			{
				if (storage.Count > 0)
				{
					var item = storage.First();
					storage.RemoveAt(0);
					return item.response;
				}
			}
			return new RdmResponseInfo(new GET_RESPONSE_STATUS_MESSAGES(0), RDM_RESPONSE_TYPE.ACK, 0);
		}

		public void ClearQueue()
		{
			lock(storageLock)
			{
				storage.Clear();
			}
		}

		/// <summary>
		/// Capped at 0xFF, so 300 waiting responses still report 255.
		/// </summary>
		public virtual byte Count
		{
			get
			{
				//spec says you should send 0xFF if there are too many messages
				if (storage.Count > 0xFF)
				{
					return 0xFF;
				}
				else
				{
					return (byte)storage.Count;
				}
			}
		}
	}

	/// <summary>
	/// Variant for devices without a message queue: pushes are discarded, Count is always 0, and
	/// Pop returns null instead of the base class's empty-queue response.
	/// </summary>
	public class NullQueuedMessageStack : QueuedMessageStack
	{
		public NullQueuedMessageStack(IEmulatedRdmDevice host) : base(host)
		{
		}

		public override byte Count => 0;
		public override RdmResponseInfo Pop()
		{
			return null;
		}
		public override void Push(RdmResponseInfo response)
		{
		}
	}
}
