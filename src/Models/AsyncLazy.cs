using System.Runtime.CompilerServices;

namespace Installer.Core.Models;

/// <summary>
/// Runs its factory once, on the first await, and hands every awaiter the same result until Restart drops it.
/// </summary>
public class AsyncLazy<T>
{
    private readonly Func<Task<T>> _factory;
    private readonly object _lock = new();
    private Lazy<Task<T>> _instance;

    public AsyncLazy(Func<Task<T>> factory)
    {
        _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        _instance = CreateInstance();
    }

    public TaskAwaiter<T> GetAwaiter()
    {
        lock (_lock)
        {
            return _instance.Value.GetAwaiter();
        }
    }

    public void Restart()
    {
        lock (_lock)
        {
            _instance = CreateInstance();
        }
    }

    private Lazy<Task<T>> CreateInstance() => new(() => Task.Run(_factory));
}
