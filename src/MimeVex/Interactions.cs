/*
 * Enumerations for tag kinds and interaction kinds, where No means no interaction.
 */
namespace MimeVex
{
    public enum eTagType { Label, QuestionChoixSimple, QuestionChoixMultiples, CiblesOnVideo}
    public enum eInteractionType { No, Pause, Jump, Quizz, Sondage, Cibles }
}
