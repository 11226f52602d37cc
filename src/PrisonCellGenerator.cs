/*
 * Declares an empty class whose only constructor takes no arguments and does nothing.
 */
using UnityEngine;
using System;
using Chaos;
using Random = UnityEngine.Random;

using ArrayExtension = Chaos.ArrayExtensions.ArrayExtension;
using EnumExtension = Chaos.EnumExtensions.EnumExtension;
using ListExtension = Chaos.ListExtensions.ListExtension;

public class PrisonCellGenerator {
    public PrisonCellGenerator() {
    }
}
