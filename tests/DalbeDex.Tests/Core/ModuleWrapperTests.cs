/*
 * Registers CoreModule and SPFSModule through ModuleWrapper in one NLua state, runs one chunk and
 * checks its returned values in order. Numbers go through Convert, so each check holds whether
 * NLua returns them as long or double.
 */
using System;
using NLua;
using DalbeDex.Core.Modules._Experemental.FS;
using DalbeDex.Core.Platforms.Wrappers;
using DalbeDex.Modules;
using Xunit;

namespace DalbeDex.Tests.Core
{
    /// <summary>
    /// A device script calls the platform's modules by the names ModuleWrapper registers in its
    /// Lua state, with Lua integers (long) and tables as arguments.
    /// </summary>
    public class ModuleWrapperTests
    {
        [Fact]
        public void ScriptCallsModuleConstantsAndFunctionsByTheirPrefixedOrGivenNames()
        {
            using (var lua = new Lua())
            {
                new ModuleWrapper(new CoreModule()).Register(lua);
                new ModuleWrapper(new SPFSModule(null, new ModulesWithoutUI())).Register(lua);

                // The packet table has a self reference under a string key, so the expected "01AB"
                // needs CORE_ToHex to take only its array items. '1 024' must parse to 1024
                // despite its space.
                var results = lua.DoString(
                    "local packet = { 1, 171 } packet.self = packet " +
                    "return CORE_RESULT_ERROR, SP_FS_LUA, CORE_ToHex({ 1, 171, 255 }), CORE_GetBits(0xF0, 4, 7), " +
                    "CORE_Int32ToStr(42), CORE_Int32ToStr(7, '000'), CORE_StrToInt32('1 024'), SP_FS_Path_Combine('Lua', 'ui', 'index.lua'), CORE_ToHex(packet)");

                Assert.Equal(1L, Convert.ToInt64(results[0]));
                Assert.Equal("/Lua", results[1]);
                Assert.Equal("01ABFF", results[2]);
                Assert.Equal(15.0, Convert.ToDouble(results[3]));
                Assert.Equal("42", results[4]);
                Assert.Equal("007", results[5]);
                Assert.Equal(1024L, Convert.ToInt64(results[6]));
                Assert.Equal(System.IO.Path.Combine("Lua", "ui", "index.lua"), results[7]);
                Assert.Equal("01AB", results[8]);
            }
        }
    }
}
