/*
 * Interface pour poser une action de session en fonction de la reussite d'une sequence
 */
public interface Interface_ActionByResponse {
	/*
	 * Action a poser lorsque tous les tags marqué comme "a réussir" sont sélectionné.
	 */
	string GetActionOnAllCorrect();
	/*
	 * Action a poser lorsque un ou plusieurs tags marqué comme "Ne pas sélectionner" ont été sélectionné.
	 */
	string GetActionOnError();
}
