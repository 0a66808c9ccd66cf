using System.Runtime.CompilerServices;

// MediaGraphHelper is internal and nothing in this build calls it; the tests reach it directly.
[assembly: InternalsVisibleTo("QuameLix.Tests")]
