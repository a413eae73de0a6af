/*
 * Gives Grasshopper the plug-in's assembly metadata (name, description, author details and
 * identifier), with no icon.
 */
using System;

using Grasshopper.Kernel;
using System.Drawing;
using Grasshopper;

namespace Libra
{
    public class LibraInfo : GH_AssemblyInfo
    {
        public override string Name => "Libra";

        public override Bitmap Icon => null;

        public override string Description => "The implementation of a grammar for the generation of structural topologies";

        /// <summary>
        /// A new Guid is built on each read, but always from this constant string, so the
        /// identifier never changes.
        /// </summary>
        public override Guid Id => new Guid("ed16df93-713d-4439-98ae-2ab75f630d7d");

        public override string AuthorName => "Plugin Author";

        public override string AuthorContact => "author@contact.example";
    }
}
