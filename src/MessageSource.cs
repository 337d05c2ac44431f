/*
 * Supplies the text lines for minigames and quests in four kinds: speech, status, exit and
 * dialogue. Each kind is a jagged array of line sets. CreateAllLineSets clears earlier data, fills
 * the arrays from a hard-coded table chosen by requester id, then calls ExtractValues to cache the
 * number of sets and the lines in each set. Readers then call GetTotalLineSets,
 * GetTotalLinesPerSet and GetMessageCopy with an ELEMENT_ code. The linesCreated flag links
 * clearing and creation. Every method is virtual, so a subclass can replace the table or the
 * queries.
 */
using UnityEngine;

public class MessageSource : MonoBehaviour {

	/// <summary>
	/// SMALLEST_ELEMENT and BIGGEST_ELEMENT bound the valid element codes, 0 through 3. The query
	/// methods return -1 or null for any code outside that range.
	/// </summary>
	public const int SMALLEST_ELEMENT = ELEMENT_SPEECH;
	public const int ELEMENT_SPEECH = 0;
	public const int ELEMENT_STATUS = 1;
	public const int ELEMENT_EXIT = 2;
	public const int ELEMENT_DIALOGUE = 3;
	public const int BIGGEST_ELEMENT = ELEMENT_DIALOGUE;

	/// <summary>
	/// Set counts cached by ExtractValues. A count stays 0 for any kind the current requester does
	/// not define.
	/// </summary>
	protected int totalSpeechLineSets;
	protected int totalStatusLineSets;
	protected int totalExitLineSets;
	protected int totalDialogueLineSets;

	/// <summary>
	/// Line counts per set, index-aligned with the matching line-set array. They stay null when a
	/// kind has no sets.
	/// </summary>
	protected int[] speechLinesPerSet;
	protected int[] statusLinesPerSet;
	protected int[] exitLinesPerSet;
	protected int[] dialogueLinesPerSet;

	/// <summary>
	/// The outer index picks a set and the inner index picks a line in it. For example,
	/// speechLineSets[0][1] is the second line of the first speech set.
	/// </summary>
	protected string[][] speechLineSets;
	protected string[][] statusLineSets;
	protected string[][] exitLineSets;
	protected string[][] dialogueLineSets;
	
	/// <summary>
	/// Holds the id passed to CreateAllLineSets. ClearAllLineSets resets it to -1.
	/// </summary>
	protected int requesterId;

	/// <summary>
	/// True once a table has been built. ClearAllLineSets only resets fields while this is true,
	/// and then sets it to false.
	/// </summary>
	protected bool linesCreated;

	void Awake () {

		// Setting the flag to true first makes ClearAllLineSets actually reset every field and
		// then drop the flag to false. This leaves the object empty and ready for the first
		// CreateAllLineSets call.
		linesCreated = true;

		ClearAllLineSets();
	}
	
	/// <summary>
	/// Each call clears first, so a second call with another id replaces the earlier table instead
	/// of merging with it. After the clear the flag is false, so the creation branch runs whether
	/// or not a table existed before.
	/// </summary>
	public virtual void CreateAllLineSets( int messageRequesterId ){

		string[] lineSet = null;
		ClearAllLineSets();

		if( ! linesCreated ){

			// Negative ids select minigame and quest tables, and 0 and 1 select the default
			// tables. Any other id leaves every array null, so all counts stay 0.
			requesterId = messageRequesterId;

			//message lines
			if ( requesterId == -1 ) {

				//Speech for mini game shapes.
				speechLineSets = new string[1][];
				// Id -1 defines one speech set of two lines, four one-line status sets and one
				// exit set. Dialogue stays null, so its count is 0.
				lineSet = new string[2];
				lineSet[0] = "Preciso selecionar apenas dois objetos.";
				lineSet[1] = "Preciso tambem que tais objetos tenham formas diferentes.";
				speechLineSets[0] = lineSet;

				//Status for mini game shapes.
				statusLineSets = new string[4][];
				// Each status set holds a single line, so GetTotalLinesPerSet(ELEMENT_STATUS, i)
				// returns 1 for i from 0 to 3.
				lineSet = new string[1];
				lineSet[0] = "Clique em um objeto para seleciona-lo.";
				statusLineSets[0] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Falta um objeto com outra forma.";
				statusLineSets[1] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Dois objetos com a mesma forma. Selecione formas diferentes.";
				statusLineSets[2] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Tres objetos selecionados. Selecione apenas dois.";
				statusLineSets[3] = lineSet;
				
				//Exit message for mini game shapes.
				exitLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sair";
				exitLineSets[0] = lineSet;
			}
			else if ( requesterId == -2 ) {

				//Message for mini game colors.
				speechLineSets = new string[1][];
				// Id -2 has the same structure as -1, except it has only one status set.
				lineSet = new string[2];
				lineSet[0] = "Oi! Sou a capsula falante que representa um gnomo.";
				lineSet[1] = "Queria que a minha casa, a capsula ao meu lado, fosse vermelha.";
				speechLineSets[0] = lineSet;
				
				//Status for mini game colors.
				statusLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Clique duas vezes, rapidamente, para escolher uma tinta.";
				statusLineSets[0] = lineSet;

				//Exit message for mini game colors.
				exitLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sair";
				exitLineSets[0] = lineSet;
			}
			else if ( requesterId == -3 ) {
				
				//Message for mini game colors.
				dialogueLineSets = new string[2][];
				lineSet = new string[2];
				lineSet[0] = "Parabens! Voce ajudou todos os gnomos!";
				lineSet[1] = "Agradecidos, eles te presentearam o Pincel Magico.";
				dialogueLineSets[0] = lineSet;
				
				// Message about item.
				lineSet = new string[3];
				lineSet[0] = "O Pincel Magico permite pintar alguns objetos e torna-los reais.";
				lineSet[1] = "Use-o a partir do seu inventario de itens. Abra seu inventario, clique sobre o pincel e";
				lineSet[2] = "depois clique sobre o objeto que quer tornar real.";
				dialogueLineSets[1] = lineSet;
			}
			else if ( requesterId == -4 ) {
				
				//Message for mini game drawing.
				speechLineSets = new string[1][];
				lineSet = new string[2];
				lineSet[0] = "Vamos colorir o desenho?";
				lineSet[1] = "Crie uma arte bem bonita pintando cada parte do desenho.";
				speechLineSets[0] = lineSet;
				
				//Status for mini game drawing.
				statusLineSets = new string[2][];
				lineSet = new string[1];
				lineSet[0] = "Escolha uma parte do desenho para escolher a cor com que pinta-la.";
				statusLineSets[0] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Agora escolha uma cor ou escolha outra parte para pintar.";
				statusLineSets[1] = lineSet;

				//Exit message for mini game drawing.
				exitLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sair";
				exitLineSets[0] = lineSet;
			}
			else if ( requesterId == -5 ) {
				
				//Message for mini game dialogue.
				speechLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Escolha o tema do proximo dialogo, por favor.";
				speechLineSets[0] = lineSet;
				
				//Exit message for mini game dialogue.
				exitLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sair";
				exitLineSets[0] = lineSet;

				//Dialogue options of mini game.
				dialogueLineSets = new string[3][];
				// For id -5, each dialogue set has two lines, an option label followed by the
				// option name, giving three sets of 2 lines each.
				lineSet = new string[2];
				lineSet[0] = "Opçao 1 :";
				lineSet[1] = "Unity";
				dialogueLineSets[0] = lineSet;
				lineSet = new string[2];
				lineSet[0] = "Opçao 2 :";
				lineSet[1] = "Flash";
				dialogueLineSets[1] = lineSet;
				lineSet = new string[2];
				lineSet[0] = "Opçao 3 :";
				lineSet[1] = "Dialogo Aleatorio";
				dialogueLineSets[2] = lineSet;
			}
			else if ( requesterId == -6 ) {

				//Message for mini game dialogue, Unity option.
				dialogueLineSets = new string[1][];
				lineSet = new string[2];
				lineSet[0] = "Unity eh uma engine muito poderosa.";
				lineSet[1] = "Seu foco eh desenvolvimento de jogos 3D.";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -7 ) {
				
				//Message for mini game dialogue, Flash option.
				dialogueLineSets = new string[1][];
				lineSet = new string[2];
				lineSet[0] = "Flash eh uma engine decadente.";
				lineSet[1] = "Seu foco eh desenvolvimento de conteudo animado 2D.";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -8 ) {
				
				//Messages for mini game dialogue, random dialogue option.
				dialogueLineSets = new string[4][];
				// Id -8 defines four one-line dialogue sets.
				lineSet = new string[1];
				lineSet[0] = "Dialogo aleatorio 1";
				dialogueLineSets[0] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Dialogo aleatorio 2";
				dialogueLineSets[1] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Dialogo aleatorio 3";
				dialogueLineSets[2] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Dialogo aleatorio 4";
				dialogueLineSets[3] = lineSet;
			}
			else if ( requesterId == -9 ) {
				
				//Messages for mini game dialogue, after exit.
				dialogueLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Dialogo apohs resultado de toda escolha.";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -10 ) {
				
				//Message for mini game sequences.
				speechLineSets = new string[3][];
				// For id -10, each speech set is a note sequence with one note per line. Set
				// lengths are 10, 7 and 10, so GetTotalLinesPerSet(ELEMENT_SPEECH, 1) returns 7.
				lineSet = new string[10];
				lineSet[0] = "Do";
				lineSet[1] = "Re";
				lineSet[2] = "Mi";
				lineSet[3] = "Fa";
				lineSet[4] = "Fa";
				lineSet[5] = "Fa";
				lineSet[6] = "Do";
				lineSet[7] = "Re";
				lineSet[8] = "Do";
				lineSet[9] = "Re";
				speechLineSets[0] = lineSet;
				lineSet = new string[7];
				lineSet[0] = "Do";
				lineSet[1] = "Re";
				lineSet[2] = "Mi";
				lineSet[3] = "Fa";
				lineSet[4] = "Sol";
				lineSet[5] = "La";
				lineSet[6] = "Si";
				speechLineSets[1] = lineSet;
				lineSet = new string[10];
				lineSet[0] = "Sol";
				lineSet[1] = "Fa";
				lineSet[2] = "Mi";
				lineSet[3] = "Re";
				lineSet[4] = "Mi";
				lineSet[5] = "Fa";
				lineSet[6] = "Sol";
				lineSet[7] = "Sol";
				lineSet[8] = "Sol";
				lineSet[9] = "La";
				speechLineSets[2] = lineSet;
				
				//Status message for mini game sequences.
				statusLineSets = new string[3][];
				// Id -10 has three one-line status sets, one for each step the status comment
				// block describes.
				lineSet = new string[1];
				lineSet[0] = "Observe a sequencia para depois reproduzi-la.";
				statusLineSets[0] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Reproduza a sequencia clicando nos elementos na ordem original.";
				statusLineSets[1] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Aguarde a verificaçao do resultado...";
				statusLineSets[2] = lineSet;
				
				//Exit message for mini game sequences.
				exitLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sair";
				exitLineSets[0] = lineSet;
			}
			else if ( requesterId == -11 ) {
				
				//Message for mini game sequences, C note.
				dialogueLineSets = new string[1][];
				lineSet = new string[1];
				// Ids -11 to -17 each define a single one-line dialogue set that differs only in
				// the note named.
				lineSet[0] = "Sou o sapo cantor que produz a nota \"Do\".";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -12 ) {
				
				//Message for mini game sequences, D note.
				dialogueLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sou o sapo cantor que produz a nota \"Re\".";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -13 ) {
				
				//Message for mini game sequences, E note.
				dialogueLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sou o sapo cantor que produz a nota \"Mi\".";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -14 ) {
				
				//Message for mini game sequences, F note.
				dialogueLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sou o sapo cantor que produz a nota \"Fa\".";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -15 ) {
				
				//Message for mini game sequences, G note.
				dialogueLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sou o sapo cantor que produz a nota \"Sol\".";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -16 ) {
				
				//Message for mini game sequences, A note.
				dialogueLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sou o sapo cantor que produz a nota \"La\".";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -17 ) {
				
				//Message for mini game sequences, B note.
				dialogueLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sou o sapo cantor que produz a nota \"Si\".";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -18 ) {
				
				//Message for mini game sequences, sequence match verification failure.
				dialogueLineSets = new string[1][];
				// Ids -18 to -20 each define one dialogue set of two lines.
				lineSet = new string[2];
				lineSet[0] = "Nao foi dessa vez...";
				lineSet[1] = "Tente novamente!";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -19 ) {
				
				//Message for mini game sequences, success before the highest level of difficulty.
				dialogueLineSets = new string[1][];
				lineSet = new string[2];
				lineSet[0] = "Parabens! Voce reproduziu a sequencia com perfeiçao!";
				lineSet[1] = "Agora a dificuldade aumentou. Sera que ainda consegue?";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -20 ) {
				
				//Message for mini game sequences, highest level of difficulty.
				dialogueLineSets = new string[1][];
				lineSet = new string[2];
				lineSet[0] = "Parabens! Voce reproduziu a sequencia com perfeiçao!";
				lineSet[1] = "E estava no maior nivel de dificuldade. Muito bem!";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -21 ) {
				
				//Message for quest.
				speechLineSets = new string[1][];
				// Id -21 pairs a two-line speech set with one exit set and two one-line dialogue
				// sets, one per choice.
				lineSet = new string[2];
				lineSet[0] = "Voce encontrou o cachorro.";
				lineSet[1] = "Voce pode convida-lo para a festa da arvore. O que quer fazer?";
				speechLineSets[0] = lineSet;
				
				//Exit message for quest.
				exitLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sair";
				exitLineSets[0] = lineSet;
				
				//Dialogue options of quest.
				dialogueLineSets = new string[2][];
				lineSet = new string[1];
				lineSet[0] = "Convidar o cachorro para a festa.";
				dialogueLineSets[0] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Nao convidar o cachorro para a festa.";
				dialogueLineSets[1] = lineSet;
			}
			else if ( requesterId == -22 ) {
				
				//Message for quest, dialogue to animate.
				dialogueLineSets = new string[2][];
				
				//Dialogue end message for quest.
				lineSet = new string[2];
				lineSet[0] = "Voce convidou o cachorro para a festa!";
				dialogueLineSets[0] = lineSet;
				
				//Character animation message for quest.
				lineSet = new string[2];
				lineSet[0] = "Contente, ele começou a balançar o rabo, de um lado para o outro.";
				lineSet[1] = "Ele vai para a festa rapidinho, nao quer perder tempo algum!";
				dialogueLineSets[1] = lineSet;
			}
			else if ( requesterId == -23 ) {
				
				//Message for quest.
				speechLineSets = new string[1][];
				lineSet = new string[2];
				lineSet[0] = "Sou uma fada e estou perdida. Por favor, me ajude a encontrar minha casa!";
				lineSet[1] = "Esqueci qual eh, mas ela estah em um dos cantos do cenahrio.";
				speechLineSets[0] = lineSet;
				
				//Status message for quest.
				statusLineSets = new string[2][];
				lineSet = new string[1];
				lineSet[0] = "Selecione uma casa para que a fada vah ateh ela.";
				statusLineSets[0] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Aguarde a fada chegar ateh a casa selecionada ou selecione outra.";
				statusLineSets[1] = lineSet;
				
				//Exit message for quest.
				exitLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sair";
				exitLineSets[0] = lineSet;
			}
			else if ( requesterId == -24 ) {
				
				//Message for quest of flame, lost in failure.
				dialogueLineSets = new string[1][];
				// Id -24 defines one dialogue set of three lines.
				lineSet = new string[3];
				lineSet[0] = "Ainda estou perdida!";
				lineSet[1] = "Nao consegui chegar a nenhuma casa.";
				lineSet[2] = "Por favor, me leve ateh minha casa!";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -25 ) {
				
				//Message for quest of flame, wrong house.
				dialogueLineSets = new string[1][];
				lineSet = new string[2];
				lineSet[0] = "Acho que esta nao eh minha casa.";
				lineSet[1] = "Voce poderia me guiar ateh outras casas?";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -26 ) {
				
				//Message for quest of flame, right house.
				dialogueLineSets = new string[1][];
				lineSet = new string[2];
				lineSet[0] = "Esta eh minha casa, com certeza!";
				lineSet[1] = "Obrigado por ter me guiado ateh ela!";
				dialogueLineSets[0] = lineSet;
			}
			else if ( requesterId == -27 ) {

				//Message for quest 2.
				speechLineSets = new string[1][];
				// Id -27 has the same structure as -23, with a different second speech line.
				lineSet = new string[2];
				lineSet[0] = "Sou uma fada e estou perdida. Por favor, me ajude a encontrar minha casa!";
				lineSet[1] = "Esqueci qual eh, mas ela estah entre outras duas casas.";
				speechLineSets[0] = lineSet;
				
				//Status message for quest 2.
				statusLineSets = new string[2][];
				lineSet = new string[1];
				lineSet[0] = "Selecione uma casa para que a fada vah ateh ela.";
				statusLineSets[0] = lineSet;
				lineSet = new string[1];
				lineSet[0] = "Aguarde a fada chegar ateh a casa selecionada ou selecione outra.";
				statusLineSets[1] = lineSet;
				
				//Exit message for quest 2.
				exitLineSets = new string[1][];
				lineSet = new string[1];
				lineSet[0] = "Sair";
				exitLineSets[0] = lineSet;
			}
			else{
				//Default messages.
				if( requesterId == 0 ){
					
					//Messages for option 0.
					dialogueLineSets = new string[2][];
					// Ids 0 and 1 each get two dialogue sets of two lines. An id matched neither
					// here nor above keeps every array null.
					lineSet = new string[2];
					lineSet[0] = "Dialogo para id 0, conjunto 0, linha 0.";
					lineSet[1] = "Dialogo para id 0, conjunto 0, linha 1.";
					dialogueLineSets[0] = lineSet;
					lineSet = new string[2];
					lineSet[0] = "Dialogo para id 0, conjunto 1, linha 0.";
					lineSet[1] = "Dialogo para id 0, conjunto 1, linha 1.";
					dialogueLineSets[1] = lineSet;
				}
				
				if( requesterId == 1 ){
					
					//Messages for option 1.
					dialogueLineSets = new string[2][];
					lineSet = new string[2];
					lineSet[0] = "Dialogo para id 1, conjunto 0, linha 0.";
					lineSet[1] = "Dialogo para id 1, conjunto 0, linhe 1.";
					dialogueLineSets[0] = lineSet;
					lineSet = new string[2];
					lineSet[0] = "Dialogo para id 1, conjunto 1, linha 0.";
					lineSet[1] = "Dialogo para id 1, conjunto 1, linha 1.";
					dialogueLineSets[1] = lineSet;
				}
			}

			// ExtractValues must run after the arrays are filled, because the query methods return
			// the counts it caches. Setting the flag afterwards lets the next call's clear reset
			// everything.
			ExtractValues();
			linesCreated = true;
		}
	}

	/// <summary>
	/// Runs the same steps for each kind: it copies the outer length into the total and records
	/// each set's length, using 0 for a null set. A null kind keeps the zero total and null per-set
	/// array left by the clear. For id -10, speech gives a total of 3 and per-set counts {10, 7,
	/// 10}.
	/// </summary>
	protected virtual void ExtractValues(){

		string[] lineSet = null;

		if( speechLineSets != null ){

			totalSpeechLineSets = speechLineSets.Length;
			// An empty outer array gives a total of 0 and leaves the per-set array null.
			if( totalSpeechLineSets > 0 ){

				speechLinesPerSet = new int[ totalSpeechLineSets ];
				for( int lineSetIndex = 0; lineSetIndex < totalSpeechLineSets; lineSetIndex++ ){

					speechLinesPerSet[ lineSetIndex ] = 0;

					lineSet = speechLineSets[ lineSetIndex ];
					if( lineSet != null ){
						speechLinesPerSet[ lineSetIndex ] = lineSet.Length;
					}
				}
			}
		}

		if( statusLineSets != null ){
			
			totalStatusLineSets = statusLineSets.Length;
			if( totalStatusLineSets > 0 ){
				
				statusLinesPerSet = new int[ totalStatusLineSets ];
				for( int lineSetIndex = 0; lineSetIndex < totalStatusLineSets; lineSetIndex++ ){
					
					statusLinesPerSet[ lineSetIndex ] = 0;
					
					lineSet = statusLineSets[ lineSetIndex ];
					if( lineSet != null ){
						statusLinesPerSet[ lineSetIndex ] = lineSet.Length;
					}
				}
			}
		}

		if( exitLineSets != null ){
			
			totalExitLineSets = exitLineSets.Length;
			if( totalExitLineSets > 0 ){
				
				exitLinesPerSet = new int[ totalExitLineSets ];
				for( int lineSetIndex = 0; lineSetIndex < totalExitLineSets; lineSetIndex++ ){
					
					exitLinesPerSet[ lineSetIndex ] = 0;
					
					lineSet = exitLineSets[ lineSetIndex ];
					if( lineSet != null ){
						exitLinesPerSet[ lineSetIndex ] = lineSet.Length;
					}
				}
			}
		}

		if( dialogueLineSets != null ){
			
			totalDialogueLineSets = dialogueLineSets.Length;
			if( totalDialogueLineSets > 0 ){
				
				dialogueLinesPerSet = new int[ totalDialogueLineSets ];
				for( int lineSetIndex = 0; lineSetIndex < totalDialogueLineSets; lineSetIndex++ ){
					
					dialogueLinesPerSet[ lineSetIndex ] = 0;
					
					lineSet = dialogueLineSets[ lineSetIndex ];
					if( lineSet != null ){
						dialogueLinesPerSet[ lineSetIndex ] = lineSet.Length;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the cached set count for the kind. It is 0 for a kind the requester left undefined
	/// and -1 for an unknown code, so -1 marks a bad code, not an empty kind.
	/// </summary>
	public virtual int GetTotalLineSets( int elementCode ){

		switch( elementCode ){

		case ELEMENT_SPEECH:
			return totalSpeechLineSets;
		case ELEMENT_STATUS:
			return totalStatusLineSets;
		case ELEMENT_EXIT:
			return totalExitLineSets;
		case ELEMENT_DIALOGUE:
			return totalDialogueLineSets;
		default:
			break;
		}

		return -1;
	}
	
	/// <summary>
	/// Returns -1 for an unknown code, for a kind with no sets and for an index outside 0 to Length
	/// - 1. For example, with id -1, status index 3 returns 1 and index 4 returns -1.
	/// </summary>
	public virtual int GetTotalLinesPerSet( int elementCode, int lineSetIndex ){

		int[] linesPerSet = null;
		switch( elementCode ){
			
		case ELEMENT_SPEECH:
			linesPerSet = speechLinesPerSet;
			break;
		case ELEMENT_STATUS:
			linesPerSet = statusLinesPerSet;
			break;
		case ELEMENT_EXIT:
			linesPerSet = exitLinesPerSet;
			break;
		case ELEMENT_DIALOGUE:
			linesPerSet = dialogueLinesPerSet;
			break;
		default:
			break;
		}

		if( linesPerSet != null ){

			if( lineSetIndex > -1 && lineSetIndex < linesPerSet.Length )
				return linesPerSet[ lineSetIndex ];
		}
		
		return -1;
	}
	
	/// <summary>
	/// Builds new outer and inner arrays, so callers can replace entries without changing this
	/// object's table. The strings themselves are shared, which is harmless because C# strings are
	/// immutable. Returns null for an unknown code or an undefined kind.
	/// </summary>
	public virtual string[][] GetMessageCopy( int elementCode ){
		
		string[][] sourceLineSets = null;

		switch( elementCode ){
			
		case ELEMENT_SPEECH:
			sourceLineSets = speechLineSets;
			break;
		case ELEMENT_STATUS:
			sourceLineSets = statusLineSets;
			break;
		case ELEMENT_EXIT:
			sourceLineSets = exitLineSets;
			break;
		case ELEMENT_DIALOGUE:
			sourceLineSets = dialogueLineSets;
			break;
		default:
			break;
		}

		string[][] copyLineSets = null;
		string[] sourceLineSet = null;
		string[] copyLineSet = null;
		if( sourceLineSets != null ){
			
			// The copy keeps the source's shape: same number of sets, each with the same length.
			copyLineSets = new string[ sourceLineSets.Length ][];
			
			for( int index1 = 0; index1 < sourceLineSets.Length; index1++ ){
				
				sourceLineSet = sourceLineSets[ index1 ];
				// Reset on each pass so that a null source set yields a null entry in the copy,
				// not the previous set.
				copyLineSet = null;
				if( sourceLineSet != null ){
					
					copyLineSet = new string[ sourceLineSet.Length ];
					for( int index2 = 0; index2 < sourceLineSet.Length; index2++ ){
						
						copyLineSet[ index2 ] = sourceLineSet[ index2 ];
					}
				}
				
				copyLineSets[ index1 ] = copyLineSet;
			}
		}
		
		return copyLineSets;
	}

	/// <summary>
	/// Does nothing while the flag is false, that is, after a clear and before the next creation.
	/// Otherwise it zeroes the counts, drops every array and sets the id to -1. Because it is
	/// public, calling it between creation and reads makes the queries return 0, -1 or null.
	/// </summary>
	public virtual void ClearAllLineSets(){

		if( linesCreated ){
		
			totalSpeechLineSets = 0;
			totalStatusLineSets = 0;
			totalExitLineSets = 0;
			totalDialogueLineSets = 0;

			speechLinesPerSet = null;
			statusLinesPerSet = null;
			exitLinesPerSet = null;
			dialogueLinesPerSet = null;

			speechLineSets = null;
			statusLineSets = null;
			exitLineSets = null;
			dialogueLineSets = null;
			
			// Within this class, requesterId is only read inside CreateAllLineSets after being
			// overwritten. The reset value therefore never selects the -1 table.
			requesterId = -1;

			linesCreated = false;
		}
	}

	/// <summary>
	/// Logs the set count for speech, status and exit, then the line count and every line of each
	/// set. Dialogue sets are not logged.
	/// </summary>
	public virtual void DebugValues(){

		string[] lineSet = null;

		Debug.Log( "Debug : MiniGameMessageSource : total speech line sets = " + totalSpeechLineSets + "." );
		// The loop follows the per-set count array. It checks the line-set array's length and null
		// entries separately, so the two arrays can differ without an index error.
		if( speechLinesPerSet != null ){
			for( int lineSetIndex = 0; lineSetIndex < speechLinesPerSet.Length; lineSetIndex++ ){

				Debug.Log( "Debug : MiniGameMessageSource : speech lines per set " + lineSetIndex + " = " + speechLinesPerSet[ lineSetIndex ] + "." );

				if( speechLineSets != null && speechLineSets.Length > lineSetIndex ){

					lineSet = speechLineSets[ lineSetIndex ];
					if( lineSet != null ){
						for( int lineIndex = 0; lineIndex < lineSet.Length; lineIndex++ ){
							
							Debug.Log( "Debug : MiniGameMessageSource : \"" + lineSet[ lineIndex ] + "\"." );
						}
					}
				}
			}
		}

		Debug.Log( "Debug : MiniGameMessageSource : total status line sets = " + totalStatusLineSets + "." );
		if( statusLinesPerSet != null ){
			for( int lineSetIndex = 0; lineSetIndex < statusLinesPerSet.Length; lineSetIndex++ ){
				
				Debug.Log( "Debug : MiniGameMessageSource : status lines per set " + lineSetIndex + " = " + statusLinesPerSet[ lineSetIndex ] + "." );

				if( statusLineSets != null && statusLineSets.Length > lineSetIndex ){

					lineSet = statusLineSets[ lineSetIndex ];
					if( lineSet != null ){
						for( int lineIndex = 0; lineIndex < lineSet.Length; lineIndex++ ){
							
							Debug.Log( "Debug : MiniGameMessageSource : \"" + lineSet[ lineIndex ] + "\"." );
						}
					}
				}
			}
		}

		Debug.Log( "Debug : MiniGameMessageSource : total exit line sets = " + totalExitLineSets + "." );
		if( exitLinesPerSet != null ){
			for( int lineSetIndex = 0; lineSetIndex < exitLinesPerSet.Length; lineSetIndex++ ){
				
				Debug.Log( "Debug : MiniGameMessageSource : exit lines per set " + lineSetIndex + " = " + exitLinesPerSet[ lineSetIndex ] + "." );

				if( exitLineSets != null && exitLineSets.Length > lineSetIndex ){

					lineSet = exitLineSets[ lineSetIndex ];
					if( lineSet != null ){
						for( int lineIndex = 0; lineIndex < lineSet.Length; lineIndex++ ){
							
							Debug.Log( "Debug : MiniGameMessageSource : \"" + lineSet[ lineIndex ] + "\"." );
						}
					}
				}
			}
		}
	}
}
