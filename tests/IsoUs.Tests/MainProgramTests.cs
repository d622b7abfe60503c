/*
 * Checks that the shipped install folder matches its plug-in list. The test finds bin four folders
 * above the test's base directory and reads UsPlugIn.cfg. For every Set under the first UserCnc_0
 * element, it loads the named DLL reflection-only and checks the entry type, the Enable flag and
 * the image file. A resolve handler is added before the loop and removed in finally, so no other
 * test in the AppDomain inherits it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// The install folder the main program starts in (bin/): every plug-in that the shipped UsPlugIn.cfg lists, as
    /// UsPlugInLoader reads it, is a DLL beside IsoUs.exe whose NameSpace names a class implementing UsPlugIn.IUsPlugIn,
    /// which is what UsPlugInForm creates with Activator.CreateInstanceFrom(Path, NameSpace).
    /// </summary>
    public class MainProgramTests
    {
        /// <summary>
        /// GetFullPath collapses the four ".." segments, so failure messages show a plain absolute
        /// path.
        /// </summary>
        static readonly string Install = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "bin"));

        [Fact]
        public void EveryPlugInOfUsPlugInCfgIsAnIUsPlugInBesideIsoUsExe()
        {
            Assert.True(File.Exists(Path.Combine(Install, "IsoUs.exe")), Install);
            XmlDocument Cfg = new XmlDocument();
            Cfg.Load(Path.Combine(Install, "UsPlugIn.cfg"));
            XmlNodeList Sets = Cfg.SelectSingleNode("/UsPlugIn").SelectNodes("UserCnc_0")[0].SelectNodes("Set");
            // Pinning the count at 13 makes any added or removed plug-in entry fail here.
            Assert.Equal(13, Sets.Count);

            // Reflection-only loads do not resolve references by themselves. The handler prefers a
            // DLL with the same simple name beside IsoUs.exe and otherwise loads by full name.
            ResolveEventHandler Resolve = (s, e) =>
            {
                string Beside = Path.Combine(Install, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(Beside) ? Assembly.ReflectionOnlyLoadFrom(Beside) : Assembly.ReflectionOnlyLoad(e.Name);
            };
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += Resolve;
            try
            {
                foreach (XmlNode Set in Sets)
                {
                    string Dll = Path.Combine(Install, Set.Attributes["Path"].Value);
                    Assert.True(File.Exists(Dll), Dll);
                    // GetType returns null when NameSpace names no type in that DLL, which the
                    // next assert reports.
                    Type Entry = Assembly.ReflectionOnlyLoadFrom(Dll).GetType(Set.Attributes["NameSpace"].Value);
                    Assert.NotNull(Entry);
                    // The interface is matched by FullName because reflection-only types are not
                    // the same Type objects as those loaded for execution.
                    Assert.Contains("UsPlugIn.IUsPlugIn", Entry.GetInterfaces().Select(i => i.FullName));
                    Assert.True(bool.Parse(Set.Attributes["Enable"].Value));
                    Assert.True(File.Exists(Path.Combine(Install, "UsPlugIn", "Images", Set.Attributes["Image"].Value)));
                }
            }
            finally { AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= Resolve; }
        }
    }
}
