/*
 * Checks that HciToolInterface.cshCppInterface passes its arguments through unchanged, including
 * one with a space and an empty one, by capturing the console output: one argument per line.
 */
using System;
using System.IO;
using Xunit;

namespace Parts.Tests
{
    public class HciToolInterfaceTests
    {
        [Fact]
        public void HandsItsArgumentsToTheToolUnchanged()
        {
            string[] args = { "-c", "0x0c03", "two words", "" };
            TextWriter previous = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                new global::HciToolInterface.HciToolInterface().cshCppInterface(args);
            }
            finally
            {
                Console.SetOut(previous);
            }
            Assert.Equal(string.Join(Environment.NewLine, args) + Environment.NewLine, output.ToString());
        }
    }
}
