using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("QuameLix.Tests")]
