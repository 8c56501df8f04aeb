/*
 * Enumerates four mark kinds, with implicit values zero through three in declaration order.
 */
namespace NS.Core.Domain.Mark.Model;

public enum MarkTypes {
    RedX,
    GreenCheckMark,
    InfoMark,
    QuestionMark
}
