using System;
using System.Collections.Generic;
using R3;

/// <summary>
/// Минимальная ReactiveProperty-замена для R3 2.0.x.
/// </summary>
public sealed class ReactiveValue<T> : IDisposable
{
    private readonly Subject<T> _subject;
    private readonly IEqualityComparer<T> _comparer;
    private T _value;

    public ReactiveValue(T initialValue, IEqualityComparer<T> comparer = null)
    {
        _subject = new Subject<T>();
        _value = initialValue;
        _comparer = comparer ?? EqualityComparer<T>.Default;
    }

    public T Value
    {
        get => _value;
        set
        {
            if (_comparer.Equals(_value, value))
            {
                return;
            }

            _value = value;
            _subject.OnNext(value);
        }
    }

    /// <summary>
    /// Подписывается на изменения. Если <paramref name="emitCurrent"/> = true (по умолчанию),
    /// немедленно отдаёт текущее значение подписчику.
    /// </summary>
    public IDisposable Subscribe(Action<T> onNext, bool emitCurrent = true)
    {
        if (emitCurrent && onNext != null)
        {
            onNext(_value);
        }

        return _subject.Subscribe(onNext);
    }

    public void Dispose()
    {
        _subject.Dispose();
    }
}
