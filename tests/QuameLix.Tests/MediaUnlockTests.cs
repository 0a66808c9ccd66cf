namespace QuameLix.Tests
{
    using System.Reflection;
    using System.Runtime.InteropServices;
    using MediaUnlock;
    using Xunit;
    using ZenbeTro;

    public class MediaUnlockTests
    {
        private static VHCOMGraphClass Slot(int index)
        {
            // The private static slot array, read to see what each call stored or cleared.
            FieldInfo graphs = typeof(MediaGraphHelper).GetField("graphs", BindingFlags.NonPublic | BindingFlags.Static);
            return ((VHCOMGraphClass[])graphs.GetValue(null))[index];
        }

        [Fact]
        public void CreateGraph_NamesTheCapturePipeAfterThePipeIdAndSetsLoopbackCapture()
        {
            try
            {
                MediaGraphHelper.CreateGraph(3);

                VHCOMGraphClass graph = Slot(0);
                // The pipe name ends with the id passed to CreateGraph.
                Assert.Equal(@"\\.\pipe\quamelix.core.capture_3", graph.PipeName);
                Assert.Equal("main.cpp_sys_sndloopback", graph.get_PropertyStr("media_capture_module"));
            }
            finally
            {
                // Clears slot 0 so other tests start with it empty.
                MediaGraphHelper.ReleaseGraph();
            }
        }

        [Fact]
        public void ReleaseGraph_SetsExitAndEmptiesOnlyItsOwnSlot()
        {
            MediaGraphHelper.CreateGraph(1, false);
            MediaGraphHelper.CreateGraph(2, true);
            VHCOMGraphClass primary = Slot(0);
            VHCOMGraphClass secondary = Slot(1);
            Assert.Equal(@"\\.\pipe\quamelix.core.capture_2", secondary.PipeName);

            // true releases only the second slot, index 1.
            MediaGraphHelper.ReleaseGraph(true);

            // Release writes "exit" to the capture module, then empties the slot.
            Assert.Equal("exit", secondary.get_PropertyStr("media_capture_module"));
            Assert.Null(Slot(1));
            Assert.Same(primary, Slot(0));
            Assert.Equal("main.cpp_sys_sndloopback", primary.get_PropertyStr("media_capture_module"));

            MediaGraphHelper.ReleaseGraph();
            // A second release on an already empty slot must not throw.
            MediaGraphHelper.ReleaseGraph();

            Assert.Equal("exit", primary.get_PropertyStr("media_capture_module"));
            Assert.Null(Slot(0));
        }

        [Fact]
        public void Unlock_IsRefused()
        {
            try
            {
                Assert.Throws<COMException>(() => MediaGraphHelper.Unlock());
            }
            finally
            {
                // Runs even after the refusal.
                MediaGraphHelper.ReleaseUnlock();
            }
        }
    }
}
