/*
 * Exposes a settable loading flag and three Action lists, one per loading phase.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Handles data loading.
/// </summary>
public interface ILoader
{
    bool IsLoading { get; set; }

    IList<Action> DeferredLoading { get; }

    IList<Action> PostLoading { get; }

    IList<Action> PhysicalLoading { get; }
}
