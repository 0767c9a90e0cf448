/*
 * Collects disposables so they can be released together. Clear disposes and empties the bag but
 * keeps it usable. Dispose also marks the bag closed, so anything added afterwards is disposed at
 * once. AddTo returns its argument so it can sit at the end of a subscription chain.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Локальный контейнер R3 подписок. Освобождает подписки пачкой.
/// </summary>
public sealed class SubscriptionBag : IDisposable
{
    private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
    private bool _disposed;

    public void Add(IDisposable disposable)
    {
        if (disposable == null) return;

        if (_disposed)
        {
            disposable.Dispose();
            return;
        }

        _subscriptions.Add(disposable);
    }

    public void Clear()
    {
        for (int i = 0; i < _subscriptions.Count; i++)
            _subscriptions[i]?.Dispose();

        _subscriptions.Clear();
    }

    public void Dispose()
    {
        // Repeated Dispose calls do nothing.
        if (_disposed) return;

        _disposed = true;
        Clear();
    }
}

public static class SubscriptionBagExtensions
{
    public static IDisposable AddTo(this IDisposable disposable, SubscriptionBag bag)
    {
        bag?.Add(disposable);
        return disposable;
    }
}
