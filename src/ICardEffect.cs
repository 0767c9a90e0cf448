/*
 * Contract for a card effect run asynchronously with UniTask against a step context; the token
 * defaults to none, so callers may skip cancellation.
 */
using Cysharp.Threading.Tasks;
using System.Threading;

public interface ICardEffect
{
    UniTask ExecuteAsync(StepContext ctx, CancellationToken token = default);
}
