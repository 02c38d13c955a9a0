/*
 * Exercises shared helpers: version comparison rules, file and folder copying, parallel mapping,
 * list and array helpers, hashing, reference equality and the installer culture choice. Most tests
 * call extension methods directly. The culture test builds a new service provider for each
 * culture.
 */
using System.Globalization;
using Installer.Core.Extensions;
using Installer.Core.Helpers.VersionComparing;
using Installer.Core.Services.Collectors.LanguageCollector;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Installer.Core.Extensions.FileOperationsExtensions;

namespace Installer.Core.Tests;

public class HelpersTests
{
    [Theory]
    [InlineData("2.5", "2.5.7", false, true)]
    [InlineData("2.5", "2.6", false, false)]
    [InlineData("2.5", "2.5.0", true, false)]
    [InlineData("2.5.0", "2.5.0", true, true)]
    public void VersionCompareEqual_ComparesWholeOrMajorMinor(string reference, string checkedVersion, bool whole, bool expected)
    {
        // With whole false, only major and minor are compared, so 2.5 equals 2.5.7. With whole
        // true, Version("2.5") has build -1 and so differs from 2.5.0.
        Assert.Equal(expected, new VersionCompareEqual(new Version(reference), whole).IsSatisfied(new Version(checkedVersion)));
    }

    [Fact]
    public void GreaterRules_TreatEqualAndUnsetPartsAsWritten()
    {
        Assert.False(new VersionCompareGreater(new Version("1.2.3")).IsSatisfied(new Version("1.2.3")));
        Assert.True(new VersionCompareGreater(new Version("1.2.3")).IsSatisfied(new Version("1.2.4")));
        // An unset part of System.Version is -1, so 1.2.0 (build 0) satisfies GreaterOrEqual(1.2).
        // For the same reason, 1.2 falls short of 1.2.0 in the next line.
        Assert.True(new VersionCompareGreaterOrEqual(new Version("1.2")).IsSatisfied(new Version("1.2.0")));
        Assert.False(new VersionCompareGreaterOrEqual(new Version("1.2.0")).IsSatisfied(new Version("1.2")));
    }

    [Fact]
    public void CopyTo_FollowsEachCopyOption()
    {
        var dir = TestEnvironment.CreateTempDirectory();
        var source = new FileInfo(Path.Combine(dir.FullName, "a.txt"));
        File.WriteAllText(source.FullName, "new");
        var target = new FileInfo(Path.Combine(dir.FullName, "sub", "a.txt"));
        Directory.CreateDirectory(target.DirectoryName!);
        File.WriteAllText(target.FullName, "old");
        // Making the target an hour newer means neither conditional option below replaces it.
        File.SetLastWriteTime(target.FullName, source.LastWriteTime.AddHours(1));

        // The target exists, so CopyIfDoesntExist skips it. The source is older, so
        // CopyOnlyIfNewer skips it too.
        source.CopyTo(target, CopyOption.CopyIfDoesntExist);
        source.CopyTo(target, CopyOption.CopyOnlyIfNewer);
        Assert.Equal("old", File.ReadAllText(target.FullName));
        source.CopyTo(target, CopyOption.Overwrite);
        Assert.Equal("new", File.ReadAllText(target.FullName));
        // 7 is not a named CopyOption value, and the copy reports false.
        Assert.False(source.CopyTo(target, (CopyOption)7));
    }

    [Fact]
    public void FolderCopies_CopyContentOrTheFolderItself_WithSubfolders()
    {
        var source = TestEnvironment.CreateTempDirectory();
        File.WriteAllText(Path.Combine(source.FullName, "top.txt"), "1");
        Directory.CreateDirectory(Path.Combine(source.FullName, "inner"));
        File.WriteAllText(Path.Combine(source.FullName, "inner", "deep.txt"), "2");
        var target = TestEnvironment.CreateTempDirectory();

        var content = source.CopyContentOfDirectoryTo(target);
        Assert.True(File.Exists(Path.Combine(target.FullName, "top.txt")));
        Assert.True(File.Exists(Path.Combine(target.FullName, "inner", "deep.txt")));
        Assert.Equal(3, content.Count);

        // Copying the folder itself returns one entry more than copying only its content, 4
        // against 3, and places the files under a folder with the source's name.
        var whole = source.CopyDirectoryWithContentTo(target);
        Assert.True(File.Exists(Path.Combine(target.FullName, source.Name, "inner", "deep.txt")));
        Assert.Equal(4, whole.Count);
    }

    [Fact]
    public async Task ParallelForEachAsync_GathersEveryResult()
    {
        // Twenty inputs are doubled, with 3 passed as the last argument. Results are sorted before
        // comparing, since their order is not asserted.
        var results = await Enumerable.Range(1, 20).ParallelForEachAsync(i => Task.FromResult(i * 2), false, 3);
        Assert.Equal(Enumerable.Range(1, 20).Select(i => i * 2), results.OrderBy(r => r));
    }

    [Fact]
    public void GetNextElementIndex_WrapsOnlyAtTheEnd()
    {
        var list = new List<int> { 5, 6, 7 };
        // Index 1 gives 2, and the last index, 2, wraps to 0. An empty list gives 0 for any index,
        // here 4.
        Assert.Equal(2, list.GetNextElementIndex(1));
        Assert.Equal(0, list.GetNextElementIndex(2));
        Assert.Equal(0, new List<int>().GetNextElementIndex(4));
    }

    [Fact]
    public void ArrayHelpers_VisitInOdometerOrder_AndStopPastTheEnd()
    {
        var visited = new List<string>();
        new int[2, 3].ForEach((_, position) => visited.Add($"{position[0]}{position[1]}"));
        // The first index changes fastest, giving 00, 10, 01, 11, 02, 12 for a 2x3 array.
        Assert.Equal(new[] { "00", "10", "01", "11", "02", "12" }, visited);
        ((Array)null).ForEach((_, _) => visited.Add("null"));
        // The null array visits nothing, so the count stays at 6.
        Assert.Equal(6, visited.Count);

        Assert.True(new[] { 4, 5 }.TryGetElement(1, out var found));
        Assert.Equal(5, found);
        // Index 2 is past the end of a two-element array, so the lookup fails.
        Assert.False(new[] { 4, 5 }.TryGetElement(2, out _));
    }

    [Fact]
    public void HashAndReferenceEquality_FollowTheirRules()
    {
        var a = new { Name = "x", Count = 0 };
        // With Count 0, the result equals the hash of Name alone.
        Assert.Equal("x".GetHashCode(), a.GetHashCodeOnProperties());
        // The list hash ignores order: 3, 9 and 9, 3 give the same value.
        Assert.Equal(new[] { 3, 9 }.GetListHashCode(), new[] { 9, 3 }.GetListHashCode());

        // The full name picks the project's comparer rather than
        // System.Collections.Generic.ReferenceEqualityComparer.
        var comparer = new Installer.Core.Extensions.ReferenceEqualityComparer();
        // Two separately built strings with the same text are unequal, only the same instance is
        // equal, and null hashes to 0.
        Assert.False(comparer.Equals(new string('a', 2), new string('a', 2)));
        Assert.True(comparer.Equals(a, a));
        Assert.Equal(0, comparer.GetHashCode(null!));
    }

    [Fact]
    public void LanguageCollector_FallsBackToEnUs_ForAnUnsupportedCulture()
    {
        var original = CultureInfo.CurrentUICulture;
        try
        {
            // is-IS is not supported, so en-US is chosen, while pl-PL is kept as is.
            CultureInfo.CurrentUICulture = new CultureInfo("is-IS");
            Assert.Equal("en-US", TestEnvironment.Services().GetRequiredService<ILanguageCollector>().InstallerCulture.Name);
            CultureInfo.CurrentUICulture = new CultureInfo("pl-PL");
            Assert.Equal("pl-PL", TestEnvironment.Services().GetRequiredService<ILanguageCollector>().InstallerCulture.Name);
        }
        finally
        {
            // CurrentUICulture belongs to the running thread, so the finally block puts it back
            // whatever the assertions do.
            CultureInfo.CurrentUICulture = original;
        }
    }
}
