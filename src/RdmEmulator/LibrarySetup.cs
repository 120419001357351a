/*
 * Runs the RDM emulator as a single sub-library instance that registers with the tick manager when
 * it is created and passes each tick, along with start, stop and pause, on to EmulatedRdmManager.
 */
using QuataNex.Common;
using QuataNex.Common.Ticks;

namespace QuataNex.RdmEmulator {

	/// <summary>
	/// Loads the hooks to make the library work.
	/// </summary>
	public class LibrarySetup : SubLibrary, IManagedTick {

		public static readonly string TickRunnerName = "RDM Emulator Ticker";

		private static LibrarySetup instance;
		/// <summary>
		/// The first read creates the instance, and creating it requests ticks, so ticking begins
		/// on first access.
		/// </summary>
		public static LibrarySetup Instance {
			get {
				if( instance == null ) {
					instance = new LibrarySetup();
				}
				return instance;
			}
		}

		private LibrarySetup() {
			TickManager.RequestTicks( TickRunnerName, this, null );
		}

		#region IManagedTick

		public string ProcessName => Name;
		public bool HasStopped => false;

		public void Tick(long tick) {
			EmulatedRdmManager.Tick(tick);
		}

		/// <summary>
		/// Stops the emulator through Stop and always reports success.
		/// </summary>
		public bool StopTask() {
			Stop();
			return true;
		}

		#endregion

		public override string Name => "RDM Emulator";

		public override void Start() {
			EmulatedRdmManager.Start( );
		}

		public override void Stop() {
			EmulatedRdmManager.Stop();
		}

		public override void Pause() {
			EmulatedRdmManager.Pause();
		}

		public override bool HasPrerequisites() {
			return true;
		}
	}
}
