using System.Runtime.CompilerServices;

// The parts that use the framework's internal constructors and members (see DESIGN.md), and the tests.
[assembly: InternalsVisibleTo("BriviRa.StreamingSdk")]
[assembly: InternalsVisibleTo("Twitch")]
[assembly: InternalsVisibleTo("BriviRa.Quamelix.AddIn")]
[assembly: InternalsVisibleTo("BriviRa.LocalRecording")]
[assembly: InternalsVisibleTo("InstUtil")]
[assembly: InternalsVisibleTo("QuameLix.Tests")]
