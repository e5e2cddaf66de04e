/// <summary>
/// Names comparison operators plus Modulo; GreaterThan, first, is the default.
/// </summary>
public enum ConditionalOperator {
    GreaterThan,
    GreaterThanOrEquals,
    Equals,
    LessThanOrEquals,
    LessThan,
    NotEquals,
    Modulo
}
