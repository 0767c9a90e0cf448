/*
 * Central hub for battle events, with one R3 Subject per event type. The Raise overloads, chosen
 * by argument type, push each event to the matching subject's subscribers, so publishers and
 * listeners such as the logger only share this bus.
 */
using R3;

public class BattleEventBus
{
    public readonly Subject<RoundStartEvent> RoundStart = new();
    public readonly Subject<RoundEndEvent>   RoundEnd   = new();
    public readonly Subject<CardUsedEvent>   CardUsed   = new();
    public readonly Subject<DamagedEvent>    Damaged    = new();
    public readonly Subject<KillEvent>       Kill       = new();
    public readonly Subject<LowHPEvent>      LowHP      = new();

    public void Raise(RoundStartEvent e) => RoundStart.OnNext(e);
    public void Raise(RoundEndEvent e)   => RoundEnd.OnNext(e);
    public void Raise(CardUsedEvent e)   => CardUsed.OnNext(e);
    public void Raise(DamagedEvent e)    => Damaged.OnNext(e);
    public void Raise(KillEvent e)       => Kill.OnNext(e);
    public void Raise(LowHPEvent e)      => LowHP.OnNext(e);
}
