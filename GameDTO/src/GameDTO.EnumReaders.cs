/*
 * Adapts boxed, untyped values to typed enum reads inside a protobuf-net TypeModel subclass. Each
 * static method takes an object and a ProtoReader, unboxes the object to one specific enum type,
 * and passes both to the Read overload for that enum. If the object is null, the method uses that
 * enum's zero value instead. The result comes back boxed as object. The methods share no state and
 * differ only in the enum type they cast to.
 */
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GameDTO : TypeModel {

/// <summary>
/// A non-null value must be boxed as this enum, or as a type the runtime can unbox to it, or the
/// cast throws InvalidCastException.
/// </summary>
internal static object _203(object value, global::ProtoBuf.ProtoReader reader)
{
    // A null value becomes enum value 0, so Read always receives a typed starting value, never
    // null.
    return value == null ? Read((soccer.login_context.notification_type)0, reader) : Read((soccer.login_context.notification_type)value, reader);
}
internal static object _204(object value, global::ProtoBuf.ProtoReader reader)
{
    // Same pattern as above; the cast is what makes C# bind the Read overload for this enum at
    // compile time.
    return value == null ? Read((soccer.bonus_info.origin_enum)0, reader) : Read((soccer.bonus_info.origin_enum)value, reader);
}
internal static object _205(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.bonus_info.type_enum)0, reader) : Read((soccer.bonus_info.type_enum)value, reader);
}
internal static object _206(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.setting.setting_enum)0, reader) : Read((soccer.setting.setting_enum)value, reader);
}
internal static object _208(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.user_timed_bag.status_enum)0, reader) : Read((soccer.user_timed_bag.status_enum)value, reader);
}
internal static object _209(object value, global::ProtoBuf.ProtoReader reader)
{
    // Both branches call the same overload; they differ only in the value passed.
    return value == null ? Read((soccer.subsystem_auth_token.subsystem_type)0, reader) : Read((soccer.subsystem_auth_token.subsystem_type)value, reader);
}
internal static object _210(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.game_metadata.game_type_enum)0, reader) : Read((soccer.game_metadata.game_type_enum)value, reader);
}
internal static object _211(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.game_metadata.tournament_progress_enum)0, reader) : Read((soccer.game_metadata.tournament_progress_enum)value, reader);
}
internal static object _212(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.mission_progress_update.objective_type_enum)0, reader) : Read((soccer.mission_progress_update.objective_type_enum)value, reader);
}
internal static object _213(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.player_passed.leaderboard_type)0, reader) : Read((soccer.player_passed.leaderboard_type)value, reader);
}
internal static object _215(object value, global::ProtoBuf.ProtoReader reader)
{
    // The return value is boxed again, so a caller that needs the enum must unbox it.
    return value == null ? Read((soccer.match_data.state_enum)0, reader) : Read((soccer.match_data.state_enum)value, reader);
}
internal static object _216(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.leaderboard_award.result_type)0, reader) : Read((soccer.leaderboard_award.result_type)value, reader);
}
internal static object _217(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.leaderboard_result.result_type)0, reader) : Read((soccer.leaderboard_result.result_type)value, reader);
}
internal static object _218(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.target.type_enum)0, reader) : Read((soccer.target.type_enum)value, reader);
}
internal static object _219(object value, global::ProtoBuf.ProtoReader reader)
{
    return value == null ? Read((soccer.target.class_enum)0, reader) : Read((soccer.target.class_enum)value, reader);
}
internal static object _220(object value, global::ProtoBuf.ProtoReader reader)
{
    // The cast to this enum type picks its own Read overload, as in the other methods.
    return value == null ? Read((soccer.ads_reward.type_enum)0, reader) : Read((soccer.ads_reward.type_enum)value, reader);
}

}
