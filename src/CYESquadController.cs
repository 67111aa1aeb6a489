using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Kontroler jednostki na mapie
public partial class CYESquadController : MonoBehaviour {

  #region ZaokrąglajLegioniste

  // Zaokrągla hp oddziału w góre bez zmiany ilości członków oddziału, lub
  //  reorganizuje zdrowie oddziału tak, by zmieścił owłych członków w oddziale
  public bool RoundHP(bool withInactives = false)
  {
    // Obliczenie wielkości zmiany HP po zaokrągleniu
    UpdateHPSumFractureBeforeRound();
    // czy dokonano zaokrąglenia
    bool ok = false;
    
    // The sum before rounding is kept only for the debug log below.
    float hpSum = InactivePeopleHPSum + PeopleHPSum;

    // Jeśli zaokrągla dodatnio liczbę legionistów nieaktywnych
    if ( withInactives )
    {
      // HP oddziału w kartkach
      float hpFractureSum = InactivePeopleHPSumValue;
      // Only the last active soldier can hold a partial fracture, so only its value joins the
      // inactive sum before rounding.
      if ( People.Count > 0 )
        hpFractureSum += People.Last.Value.HPFracture;

      // zaokrąglone hp oddziału 
      float ceiled = Mathf.CeilToInt(hpFractureSum);

      // czy zaokrąglenie cokolwiek zmienia
      if ( ceiled != hpFractureSum )
      {
        // wyliczenie różnicy jaka wystąpi po zaokrągleniu - ile w teorii kartek
        //  należy dobutować
        float hpFractureDif = ceiled - hpFractureSum;

        // dodawanie brakujących względem zaokrąglenia kartek
        if ( People.Count > 0 )
        {
          // dosypanie kartek do ostatniego człowieczka aktywnego, a potem do nieaktywnych
          //  do pełnego HP oraz wyliczenie pozostałej ilości kartek zaokrąglania

          CYESquadPersonController lastPerson = People.Last.Value;
          // Tops the last active soldier up to at most DefaultHPFracture; e.g. with a cap of 10,
          // HPFracture 7.5 and a gap of 4, it takes 2.5 and 1.5 is left for the inactive soldiers.
          float add = Mathf.Min( CYEMainConfig.Get().GameplaySettings.DefaultHPFracture - lastPerson.HPFracture, hpFractureDif );
          lastPerson.HPFracture += add;
          hpFractureDif -= add;
        }

        // Any rounding left over after the active soldier is full goes to the inactive soldiers in
        // list order.
        if ( hpFractureDif > 0 )
        {
          foreach ( CYESquadPersonController person in InactivePeople )
          {
            // Each inactive soldier is filled only up to DefaultHPFracture, so a gap larger than
            // their combined headroom is partly dropped.
            float add = Mathf.Min( CYEMainConfig.Get().GameplaySettings.DefaultHPFracture - person.HPFracture, hpFractureDif );
            person.HPFracture += add;
            hpFractureDif -= add;

            // Stops as soon as the rounding gap is used up, so later inactive soldiers keep their
            // values.
            if ( hpFractureDif <= 0 )
              break;
          }
        }

        // ponownie przelicz zaktualizowane hp oddziału
        UpdateHPSum();
        
        // meldunek o zaokrągleniu
        ok = true;
      }
    }
    // Jeśli zaokrągla zero legionistów nieaktywnych, wystarczy ostatniego aktywnego
    else if ( People.Count > 0 )
    {
      CYESquadPersonController lastPerson = People.Last.Value;

      // Rounds only the last active soldier up to a whole fracture, capped at DefaultHPFracture;
      // e.g. 2.3 becomes 3 unless the cap is lower. A squad with no active soldier is left as it
      // is.
      float roundHPFrac = Mathf.Clamp( Mathf.CeilToInt(lastPerson.HPFracture), 0, CYEMainConfig.Get().GameplaySettings.DefaultHPFracture);
      if ( lastPerson.HPFracture != roundHPFrac )
      {
        lastPerson.HPFracture = roundHPFrac;
        UpdateHPSum();
        ok = true;
      }
    }

    // Logs only in multiplayer debug mode, and only when the HP really changed.
    if ( ok && CYENetArmyController.Get() != null && CYEMainConfig.Get().DebugSettings.EnableMultiplayerDebugMode )
      Debug.Log( hpSum + " round to " + (InactivePeopleHPSum + PeopleHPSum) );

    // True only when some soldier's HPFracture was changed.
    return ok;
  }

  #endregion

  #region Obliczenie średniej pozycji wszystkich ludzi (by poruszac odroczenie kafelkowe od jej środka)

  public void CalculateAvargePeoplePosition( bool forceRecalculate = false )
  {
    // Skips the work when nobody is walking in and the active count is unchanged since the last
    // pass, unless a recalculation is forced; the count is still stored.
    if ( InactivePeople.Count <= 0 && ( People.Count <= 0 || !forceRecalculate &&  People.Count == LastPeopleCountForAvargeCalculation ) )
    {
      LastPeopleCountForAvargeCalculation = People.Count;
      return;
    }

    AvargeActivePeoplePosition = Vector3.zero;
    AvargeInactivePeoplePosition = Vector3.zero;
    AvargePeoplePosition = Vector3.zero;
    AvargeSpritePeoplePosition = Vector3.zero;

    int inactiveCount = 0;
    // Walks from the tail through Previous, so the next node is taken before the current one is
    // used.
    LinkedListNode<CYESquadPersonController> loopTemporaryNode = InactivePeople.Last;
    LinkedListNode<CYESquadPersonController> fetchNode = loopTemporaryNode;
    while ( fetchNode != null )
    {
      loopTemporaryNode = fetchNode;
      fetchNode = fetchNode.Previous;

      CYESquadPersonController person = loopTemporaryNode.Value;
      // Soldiers whose game objects are disabled do not count toward any average.
      if ( !person.gameObject.GetActive() )
        continue;
      inactiveCount++;
      AvargePeoplePosition += person.transform.position;
      AvargeInactivePeoplePosition += person.transform.position;
      
      // Pozycje animaton object's
      if ( person.AnimPersonObject )
        AvargeSpritePeoplePosition += person.AnimPersonObject.transform.position;
      else
        AvargeSpritePeoplePosition += person.transform.position;
    }

    int activeCount = 0;
    loopTemporaryNode = People.Last;
    fetchNode = loopTemporaryNode;
    while ( fetchNode != null )
    {
      loopTemporaryNode = fetchNode;
      fetchNode = fetchNode.Previous;

      CYESquadPersonController person = loopTemporaryNode.Value;
      
      // Active entries may hold destroyed soldiers; the Unity null check skips them as well as
      // disabled ones.
      if ( !person || !person.gameObject.GetActive() ) 
        continue;
      activeCount++;
      AvargePeoplePosition += person.transform.position;
      AvargeActivePeoplePosition += person.transform.position;
      
      // Pozycje animaton object's
      if ( person.AnimPersonObject )
        AvargeSpritePeoplePosition += person.AnimPersonObject.transform.position;
      else
        AvargeSpritePeoplePosition += person.transform.position;
    }

    // The overall and sprite averages cover active and inactive soldiers together; e.g. 2 active
    // at x=0 and 2 inactive at x=4 give x=2.
    float totalDiv = activeCount + inactiveCount;
    if ( totalDiv > 0 )
    {
      AvargePeoplePosition /= totalDiv;
      AvargeSpritePeoplePosition /= totalDiv;
    }
    // With no inactive soldiers the inactive average falls back to the overall average rather than
    // staying zero; the active average does the same.
    if ( inactiveCount > 0 )
      AvargeInactivePeoplePosition /= inactiveCount;
    else AvargeInactivePeoplePosition = AvargePeoplePosition;

    if ( activeCount > 0 )
      AvargeActivePeoplePosition /= activeCount;
    else AvargeActivePeoplePosition = AvargePeoplePosition;
    
    // Stores the active count so the early exit above can detect a change.
    LastPeopleCountForAvargeCalculation = People.Count;
  }

  #endregion

  #region Odday do oddizau wszystkich jednostek innego oddziału

  // Dołącza do obecnego oddziału inny oddział (oddział dołączany zostaje nicowany)
  public void JoinToSquad( CYESquadController destSquad )
  {
    // Both sums are refreshed first, because the transfer cap and the take-over voice both depend
    // on them.
    UpdateHPSum();
    destSquad.UpdateHPSum();

    float originalDestSum = 0;
    // -------------- Przy łączeniu z oddziałem neutralnym odtwórz okrzyk przejęcia
    originalDestSum += destSquad.InactivePeopleHPSum + destSquad.PeopleHPSum;
    // The take-over voice plays only when the receiving squad still has HP.
    if ( originalDestSum > 0 )
    {
      // jeden z oddziałów jest neutralny
      if ( Player == CYE_PLAYER.NONE || destSquad.Player == CYE_PLAYER.NONE )
      {
        // The voice comes from whichever squad is not neutral.
        if ( Player != CYE_PLAYER.NONE )
          PlayUnitTakeOverVO( );
        else destSquad.PlayUnitTakeOverVO( );
      }
    }

    // Wylicz maksymalną liczbę ludzi, których może pozyskać zjednoczony oddział
    float hpSumToTransfer = Mathf.Min( CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad - originalDestSum, InactivePeopleHPSum + PeopleHPSum);
    // Powstająca lista czy^ka^rzy do transfe^ru
    List<CYESquadPersonController> personTransferList = new List<CYESquadPersonController>();
    // Pobierz nieaktywnych czy^ka^rzy do transfe^ru
    personTransferList = this.TransferPeople( hpSumToTransfer, false );

    // Jeśli ścieżki się rozchodzą, dolicz ludzi do wysłania
    if ( destSquad.Path.Count > 0 && Path.Count > 0 )
    {
      // Compares the paths from the end of the receiving squad's path and stops at the first step
      // the two paths differ; steps past the end of this squad's path end the check.
      bool refresh = false;
      for ( int i = destSquad.Path.Count - 1; i >= 0; i-- )
      {
        if ( i >= Path.Count ) break;
        if ( destSquad.Path[ i ] != Path[ i ] )
        {
          refresh = true;
          break;
        }
      }
      if ( refresh )
      {
        float hpSumToTransferPrev = 0;
        foreach ( var checkTarget in personTransferList )
          hpSumToTransferPrev += checkTarget.HPFracture;

        // When the paths differ, the moved HP, rounded up, is added to PeopleToSend; e.g. 2.4 HP
        // adds 3.
        destSquad.PeopleToSend += Mathf.Ceil( hpSumToTransferPrev );
      }
    }

    // sklej listy ludzi oraz przypisz im nowy oddział
    if ( personTransferList.Count > 0 )
      destSquad.AddPeople( personTransferList, this, true );


    // Destroy transfered's unused game objects
    foreach ( CYESquadPersonController person in personTransferList )
    {
      // Soldiers that AddPeople did not keep in either list of the receiving squad are destroyed
      // here, so their objects are not left behind.
      bool kept = false;
      foreach ( CYESquadPersonController checkPerson in destSquad.People )
        if ( checkPerson == person )
        {
          kept = true;
          break;
        }

      foreach ( CYESquadPersonController checkPerson in destSquad.InactivePeople )
        if ( checkPerson == person )
        {
          kept = true;
          break;
        }
      if ( !kept )
        Destroy( person.gameObject );
    }

    // Zniszcz ten oddział
    DestroySquad();
  }
  #endregion
  #region Odday ludzi do naszego oddzialu

  // Usuwanie nadmiarowych ludzi i uzupełnianie ich HP do pełnego
  private void CleanListOfPeople( LinkedList<CYESquadPersonController> people )
  {
    // A list with zero or one entry is left unchanged.
    if ( people.Count <= 1 ) return;

    float peopleSum = 0f;
    float additionalSum = 0f;
    // Same round its hps
    foreach ( CYESquadPersonController person in people )
    {
      // Every soldier takes this squad's player before the HP is counted.
      person.SetPlayer( Player );
      peopleSum += person.HPFracture;
      if ( person.HPFracture < CYEMainConfig.Get().GameplaySettings.DefaultHPFracture )
      {
        additionalSum += person.HPFracture;
        // Each soldier is first filled to full HP, and the true total is kept in peopleSum so the
        // surplus can be removed below.
        person.HPFracture = CYEMainConfig.Get().GameplaySettings.DefaultHPFracture;
      }
    }

    // Remove unsential's entries
    if ( additionalSum > 0 && people.Count > 0 || people.Count > 1 && ( people.Count - 1 ) * CYEMainConfig.Get().GameplaySettings.DefaultHPFracture >= Mathf.Ceil( peopleSum ) )
    {
      // Drops soldiers from the tail while the rest already hold the rounded total; e.g. total 2.5
      // with a cap of 1 keeps 3 soldiers.
      while ( people.Count > 1 && ( people.Count - 1 ) * CYEMainConfig.Get().GameplaySettings.DefaultHPFracture >= Mathf.Ceil( peopleSum ) )
      {
        Destroy( people.Last.Value.gameObject );
        people.RemoveLast( );
      }

      // Repair last sentential's (balance stack's across each other)
      float prevPeopleSum = ( people.Count - 1 ) * CYEMainConfig.Get().GameplaySettings.DefaultHPFracture;
      // The last soldier gets whatever the full soldiers before it do not cover; e.g. 2.5 over 3
      // soldiers leaves 0.5 for the last.
      float lastPersonHP = peopleSum - prevPeopleSum;
      if ( lastPersonHP <= 0 )
        people.Last.Value.HPFracture = peopleSum;
      else people.Last.Value.HPFracture = lastPersonHP;
    }
  }

  // Dodaje ludzi do oddziału; bez opóźnienia są od razu aktywni
  public void AddPeople( List<CYESquadPersonController> people, CYESquadController fromSquad, bool withoutTimeout = false, GameObject movementSoundObject = null )
  {
    // Reorganizing during battle at the end happens only when this call brought at least one
    // soldier.
    bool starterPacket = people.Count > 0;
    // Combine both distant attack storage
    if ( fromSquad )
    {
      var ourAttackStorage = GetActiveDistantAttacks();
      var theirAttackStorage = fromSquad.GetActiveDistantAttacks();
      // Timers are merged only when both squads have ranged-attack storage.
      if ( ourAttackStorage && theirAttackStorage )
      {
        // Stats of our squad
        float oldSum = PeopleHPSum + InactivePeopleHPSum;
        // Stats of extra squad
        float newSum = 0; foreach ( var person in people )
          newSum += person.HPFracture;
        // Combined HP
        float fullSum = oldSum + newSum;
        // Length of a full attack interval
        float allSum = CYEMainConfig.Get().CombatSettings.CombatTickInterval * ourAttackStorage.PeopleKillIntervalMult;

        // HP-weighted averages
        if ( fullSum > 0 )
        {
          // Both squads cooling down: average cooldown and time
          if ( ourAttackStorage.TickCounterForDistantAttackCooldown > 0 && theirAttackStorage.TickCounterForDistantAttackCooldown > 0 )
          {
            // Both squads are cooling down, so counters and timers are averaged by HP; e.g. HP 6
            // at 10 ticks and HP 2 at 2 ticks give 8.
            ourAttackStorage.TickCounterForDistantAttackCooldown =
              Mathf.RoundToInt( ( oldSum * ourAttackStorage.TickCounterForDistantAttackCooldown +
                                   newSum * theirAttackStorage.TickCounterForDistantAttackCooldown ) / fullSum
                              );
            ourAttackStorage.TimeToNextDistantAttack =
              ( oldSum * ourAttackStorage.TimeToNextDistantAttack +
                 newSum * theirAttackStorage.TimeToNextDistantAttack ) / fullSum;
          }
          // We are cooling down, they are firing a series
          else if ( ourAttackStorage.TickCounterForDistantAttackCooldown > 0 && theirAttackStorage.TickCounterForDistantAttackCooldown <= 0 )
          {
            // Our cooldown weighted by our HP
            float myPart = oldSum * ourAttackStorage.TickCounterForDistantAttackCooldown;
            // Their remaining series ticks
            float theyRest = theirAttackStorage.TickCountForDistantAttackSeries - theirAttackStorage.TickCounterForDistantAttackSeries;
            // weighted by their HP
            float theirPart = newSum * theyRest;

            // Their series outweighs our cooldown: switch to firing a series
            if ( theirPart >= myPart )
            {
              // Difference of our cooldown length and counter
              float ourFront = ourAttackStorage.TickCountForDistantAttackCooldown - ourAttackStorage.TickCounterForDistantAttackCooldown;
              // weighted by our HP
              float ourLength = oldSum * ourFront;
              // Their series counter weighted by their HP
              float theirLength = newSum * theirAttackStorage.TickCounterForDistantAttackSeries;

              // Combined series counter
              ourAttackStorage.TickCounterForDistantAttackSeries =
                Mathf.RoundToInt( ( ourLength + theirLength ) / fullSum );
              // Time to next attack weighted by HP
              ourAttackStorage.TimeToNextDistantAttack =
                ( oldSum * ( allSum - ourAttackStorage.TimeToNextDistantAttack ) +
                   newSum * theirAttackStorage.TimeToNextDistantAttack ) / fullSum;

              // End cooldown
              ourAttackStorage.TickCounterForDistantAttackCooldown = 0;
              // Their series outweighs our cooldown, so the merged squad fires a series now
              // instead of regenerating.
              ourAttackStorage.IsDuringRegeneration = false;
            }
            // W przeciwnym razie pozostań w odnawianiu
            else
            {
              // Their remaining series ticks
              float newTheirRear = theirAttackStorage.TickCountForDistantAttackSeries - theirAttackStorage.TickCounterForDistantAttackSeries;
              // weighted by their HP
              float theirRear = newSum * newTheirRear;

              // Wprowadz nową wspólną turę
              ourAttackStorage.TickCounterForDistantAttackCooldown =
                Mathf.RoundToInt( ( oldSum * ourAttackStorage.TickCounterForDistantAttackCooldown +
                                     theirRear ) / fullSum
                                );
              // Time to next attack weighted by HP
              ourAttackStorage.TimeToNextDistantAttack =
                ( oldSum * ourAttackStorage.TimeToNextDistantAttack +
                   newSum * ( allSum - theirAttackStorage.TimeToNextDistantAttack ) ) / fullSum;
            }
          }
          else if ( ourAttackStorage.TickCounterForDistantAttackCooldown <= 0 && theirAttackStorage.TickCounterForDistantAttackCooldown > 0 )
          {
            // Difference of their cooldown length and counter
            float newTheirFront = theirAttackStorage.TickCountForDistantAttackCooldown - theirAttackStorage.TickCounterForDistantAttackCooldown;
            // weighted by their HP
            float theirFront = newSum * newTheirFront;

            // Combined series counter
            ourAttackStorage.TickCounterForDistantAttackSeries =
              Mathf.RoundToInt( ( oldSum * ourAttackStorage.TickCounterForDistantAttackSeries +
                                   theirFront ) / fullSum
                              );
            // Time to next attack weighted by HP
            ourAttackStorage.TimeToNextDistantAttack =
              ( oldSum * ourAttackStorage.TimeToNextDistantAttack +
                 newSum * ( allSum - theirAttackStorage.TimeToNextDistantAttack ) ) / fullSum;
          }
          else
          {
            // Zapisz SERIĘ obu na raz
            ourAttackStorage.TickCounterForDistantAttackSeries =
              Mathf.RoundToInt( ( oldSum * ourAttackStorage.TickCounterForDistantAttackSeries +
                                   newSum * theirAttackStorage.TickCounterForDistantAttackSeries ) / fullSum
                              );
            // Utrzymaj wyprowadzenie
            ourAttackStorage.TimeToNextDistantAttack =
              ( oldSum * ourAttackStorage.TimeToNextDistantAttack +
                 newSum * theirAttackStorage.TimeToNextDistantAttack ) / fullSum;

            // End cooldown
            ourAttackStorage.TickCounterForDistantAttackCooldown = 0;
            // Both squads are in a series, so the merged squad stays out of cooldown.
            ourAttackStorage.IsDuringRegeneration = false;
          }
        }
      }

      // When the squads are of different types, each soldier is rebuilt as this squad's type and
      // the old object is destroyed; the list entry is swapped so the steps below use the new
      // soldier.
      if ( fromSquad.SquadType != SquadType )
      {
        // Transform all people
        for ( int i = 0; i < people.Count; i++ )
        {
          CYESquadPersonController person = people[ i ];
          GameObject newObj = InstantiateNewPerson( person.gameObject.transform.position,
                                                     person.gameObject.transform.rotation,
                                                     null );

          CYESquadPersonController newPerson = newObj.GetComponent<CYESquadPersonController>();
          newPerson.Replace( person );

          newPerson.MySquad = this;

          people[ i ] = newPerson;
          Destroy( person.gameObject );
        }

        // Play morph sound
        if ( CYEWorldController.Get().IsHumanPlayer( Player ) )
        {
          // morph sound is going in background, do not need controll
          CYESoundManager.Get().SpawnRandomSound( MorphToSounds, this.transform.position );
          
          if ( CurrentVoiceSet != null )
            SpawnVoice( CurrentVoiceSet.MorphTo, this.transform.position );
        }

        // morph's VFX
        SpawnMorphEffect( Color.white );
      }
      // Move sound object (if exist) of last squad to destination squad if empty
      else
      {
        // The movement sound is moved only once the other squad has nobody left walking in, and
        // only when this squad has none of its own.
        if ( movementSoundObject && fromSquad.InactivePeople.Count <= 0 )
        {
          if ( !MovementSoundObject )
          {
            MovementSoundObject = movementSoundObject;
            // The sound's HP reference is copied only when the object came from the other squad,
            // which then loses it so that sound is not kept by both squads.
            if ( movementSoundObject == fromSquad.MovementSoundObject )
            {
              PrevInactivePeopleHPSumValueForMovement = fromSquad.PrevInactivePeopleHPSumValueForMovement;
              fromSquad.MovementSoundObject = null;
            }
          }
        }
      }
    }


    // Jeżeli wysyłano tą jednostkę - oddziel od oddziału, by móc nas dogonić
    if ( DuringMovement  && !IsUnderBlocking() && !WaitForSquad )
    {
      if ( fromSquad )
      {
        Vector3 rel = new Vector3( );
        // Direction to the next path step; e.g. a value below -0.95 in the dot product below means
        // the joining squad arrives from straight ahead of it.
        rel = Path[ 0 ] - base.gameObject.transform.position;
        rel.z = 0;
        rel.Normalize( );

        Vector3 relNorm = new Vector3( );
        relNorm = base.gameObject.transform.position - fromSquad.transform.position;
        relNorm.z = 0;
        relNorm.Normalize( );

        // Anuluj nasz ruch
        if ( Vector3.Dot( rel, relNorm ) < -0.95f )
        {
          // Our march is stopped so the joining soldiers can reach us; the path, its drawing and
          // the target flag are cleared together.
          IsDuringControll = false;
          DuringMovement = false;
          WaitForTileSeizure = false;
          PathByPathFinding = false;
          Path.Clear( );
          DrawPath.Clear( );
          if ( LineDrawer )
            LineDrawer.SetPath( DrawPath );

          RemoveTargetFlag( );

          RefreshDestinationTile( );
        }
      }
      // Anuluj nasz ruch
      else
      {
        IsDuringControll = false;
        WaitForTileSeizure = false;
        DuringMovement = false;
        PathByPathFinding = false;
        Path.Clear( );
        DrawPath.Clear( );
        if ( LineDrawer )
          LineDrawer.SetPath( DrawPath );

        RemoveTargetFlag( );

        RefreshDestinationTile( );
      }
    }

    
    // Wylicz granice x ustawienia oddziału względem frontu walki
    float minX = 0, maxX = 0;
    // Formation bounds are mirrored for the two players; a neutral squad keeps 0 and 0.
    switch ( Player )
    {
      case CYE_PLAYER.PLAYER1:
      {
        minX = -this.GetTailPosForBattle( );
        maxX = -this.GetFrontPosForBattle( );
        break;
      }
      case CYE_PLAYER.PLAYER2:
      {
        minX = this.GetFrontPosForBattle( );
        maxX = this.GetTailPosForBattle( );
        break;
      }
    }

    // Przy marszu bokiem użyj ostatnich granic
    if ( MovedOnSide )
    {
      // When marching sideways, the last stored bounds are used instead.
      minX = LastMinX;
      maxX = LastMaxX;
    }

    int consPer = 0;
    float sumPeopleHP = UpdateSum( people );
    int peopleTransferCountMinus2 = 0;
    // Copy move offsets from existing people in turn
    foreach ( CYESquadPersonController person in people )
      if ( person.IsNewPerson ||
           person == people[ people.Count - 1 ] ||
           peopleTransferCountMinus2 > 0 )
    {
      // Joining soldiers take move offsets from existing soldiers in turn, wrapping around; e.g. 3
      // people give offsets 0,1,2,0,...
      if ( People.Count > 0 )
      {
        // From active people first
        person.MoveOffset = People.ElementAt( consPer ).MoveOffset;
        consPer++;
        if ( consPer >= People.Count )
          consPer = 0;
      }
      else if ( InactivePeople.Count > 0 )
      {
        person.MoveOffset = InactivePeople.ElementAt( consPer ).MoveOffset;
        consPer++;
        if ( consPer >= InactivePeople.Count )
          consPer = 0;
      }

      peopleTransferCountMinus2--;
    }

    // Check if people should spread over the resource extracting area
    CYEResourceController resourceAtThisTile = CYEWorldController.Get()
      .GetResourceAt( base.gameObject.transform.position );
    // Soldiers spread over a resource area only when the area has size and the squad is not
    // moving, or is waiting for another squad.
    bool spreadOverResourceArea = resourceAtThisTile 
      && resourceAtThisTile.ExtractingArea.width > 0 
      && resourceAtThisTile.ExtractingArea.height > 0
      && ( MovementPath.Count <= 0 || IsWaitingForSquad( ) );
    CheckShouldExtractResources( );

    // All people but the last one
    for ( int i = 0; i < people.Count - 1 ; i++ )
    {
      CYESquadPersonController person = people[ i ];

      // Set combat state as the squad's
      person.SetCombat( DuringCombat );

      // Relink belong
      person.MySquad = this;

      // Add to active people list
      if ( withoutTimeout || fromSquad && fromSquad.MyTile == this.MyTile )
      {
        // On the same tile, or when no delay is requested, soldiers become active at once with no
        // walk.
        person.IsActive = true;

        // Append to active people
        if ( People.Count <= 0 )
          People.AddFirst( person.LLNode );
        else People.AddLast( person.LLNode );

        // Zaktualizuj sumę aktywnych
        PeopleHPSum += person.HPFracture;
      }
      // Add to inactive with timeout
      else
      {
        // Tweaking movement timeout
        float prevTimeout = GlobalMovementCooldown;
        // Walk time divides by the average of both tiles' speed multipliers; e.g. 2 and 1 divide
        // the cooldown by 1.5. A dragon is left unscaled.
        if ( ThisIsDragon )
          prevTimeout /= 1.0f;
        else if ( fromSquad )
          prevTimeout /= fromSquad.MyTile.MovementSpeedMultiplier * 0.5f + this.MyTile.MovementSpeedMultiplier * 0.5f;
        else prevTimeout /= this.MyTile.MovementSpeedMultiplier;

        // Mark as inactive
        person.IsActive = false;

        // Calculate new pathway for him, to squad
        Vector3 newPos = base.gameObject.transform.position;
        bool easyCalculation = !DuringCombat && !IsDuringBuilding && !MovedOnSide && !ShouldExtractResources;

        if ( spreadOverResourceArea )
        {
          person.ResetOffset(
            newPos,
            resourceAtThisTile.ExtractingArea.xMin,
            resourceAtThisTile.ExtractingArea.xMax,
            resourceAtThisTile.ExtractingArea.yMin,
            resourceAtThisTile.ExtractingArea.yMax
            );
        }
        else if ( person.IsOffsetFromManualSpacing )
        {
          person.ResetOffset(
            newPos, 
            0,
            0,
            0,
            0
            );
        }

        newPos = CalculateNewPositionForPerson(
          person,
          minX,
          maxX,
          easyCalculation 
          );

        // Begin move to the squad
        if ( ThisIsDragon )
          person.BeginMove(
            newPos,
            prevTimeout,
            1,
            1,
            !DuringCombat && !IsDuringBuilding
            );
        else if ( fromSquad )
          person.BeginMove(
            newPos,
            prevTimeout,
            fromSquad.MyTile.MovementSpeedMultiplier,
            this.MyTile.MovementSpeedMultiplier,
            easyCalculation
            );
        else person.BeginMove(
            newPos,
            prevTimeout,
            this.MyTile.MovementSpeedMultiplier,
            this.MyTile.MovementSpeedMultiplier,
            easyCalculation
            );

        // Append to inactive people
        if ( InactivePeople.Count <= 0 )
          InactivePeople.AddFirst( person.LLNode );
        else InactivePeople.AddLast( person.LLNode );

        // Add hp to inactives
        InactivePeopleHPSum += person.HPFracture;
      }
    }
    
    // Handle last person capability
    if ( people.Count > 0 )
    {
      // Handle as active
      if ( withoutTimeout || fromSquad && fromSquad.MyTile == this.MyTile )
      {
        // Get our person from collection
        CYESquadPersonController person = people[ people.Count - 1 ];

        // add its hps to active group
        PeopleHPSum += person.HPFracture;

        // add rest of his fracture
        if ( People.Count > 0 )
        {
          // to last active person
          CYESquadPersonController lastPerson = People.Last.Value;
          // The last joining soldier is merged into the last active one; anything above full HP is
          // handed back to the joining soldier.
          lastPerson.HPFracture += person.HPFracture;

          // if gathers fracture more that one be return it to new person
          if ( lastPerson.HPFracture > CYEMainConfig.Get().GameplaySettings.DefaultHPFracture )
          {
            float rest = lastPerson.HPFracture - CYEMainConfig.Get().GameplaySettings.DefaultHPFracture;
            lastPerson.HPFracture = CYEMainConfig.Get().GameplaySettings.DefaultHPFracture;

            CYESquadPersonController newPerson = person;
            newPerson.IsActive = true;
            newPerson.HPFracture = rest;
            newPerson.SetPlayer( Player );

            newPerson.MySquad = this;
            People.AddLast( newPerson.LLNode );
            newPerson.SetCombat( DuringCombat );
          }
          else if ( !person.MySquad )
          {
            // If the merge fits within full HP and the soldier has no squad, its object is
            // destroyed.
            Destroy( person.gameObject );
          }
        }
        // or make it as new if no last person in collection
        else
        {
          person.SetCombat( DuringCombat );
          person.IsActive = true;

          person.MySquad = this;
          People.AddFirst( person.LLNode );
        }
      }
      // Handle as timeouted
      else
      {
        // Tweaking movement timeout
        float prevTimeout = GlobalMovementCooldown;
        // If Dragon cool down affect
        if ( fromSquad )
        {
          if ( ThisIsDragon )
            prevTimeout /= 1.0f;
          else prevTimeout /= fromSquad.MyTile.MovementSpeedMultiplier * 0.5f + this.MyTile.MovementSpeedMultiplier * 0.5f;
        }

        // Get our person from collection
        CYESquadPersonController person = people[ people.Count - 1 ];

        // Calculate offset value for timeouted alignment by current squad center
        Vector3 newPos = base.gameObject.transform.position;
        bool isNewOffsetCalculating = false;
        if ( person.IsNewPerson && !IsDuringBuilding && !IsResourcesExtracting )
        {
          isNewOffsetCalculating = true;
        }
        if ( spreadOverResourceArea )
        {
          person.ResetOffset(
            newPos,
            resourceAtThisTile.ExtractingArea.xMin,
            resourceAtThisTile.ExtractingArea.xMax,
            resourceAtThisTile.ExtractingArea.yMin,
            resourceAtThisTile.ExtractingArea.yMax
            );
        }
        else if ( person.IsOffsetFromManualSpacing )
        {
          person.ResetOffset(
            newPos,
            0,
            0,
            0,
            0
            );
        }

        newPos = CalculateNewPositionForPerson(
          person,
          minX,
          maxX,
          (
            isNewOffsetCalculating || !DuringCombat || ThisIsDragon
          ) && !MovedOnSide
          );
        
        // Goes Inactive
        if ( ThisIsDragon )
          person.BeginMove(
            newPos,
            prevTimeout,
            1,
            1,
            !DuringCombat && !IsDuringBuilding && !MovedOnSide
            );
        else if ( fromSquad )
          person.BeginMove(
            newPos,
            prevTimeout,
            fromSquad.MyTile.MovementSpeedMultiplier,
            this.MyTile.MovementSpeedMultiplier,
            (
              isNewOffsetCalculating ||
              !DuringCombat &&
              !IsDuringBuilding
            ) && !MovedOnSide
            );
        else
        {
          person.BeginMove(
            newPos,
            prevTimeout,
            this.MyTile.MovementSpeedMultiplier,
            this.MyTile.MovementSpeedMultiplier,
            (
              isNewOffsetCalculating ||
              !DuringCombat ||
              ThisIsDragon
            ) && !MovedOnSide
            );

          Debug.DrawLine( person.transform.position, newPos );
        }

        // Link squad remembering
        person.MySquad = this;

        // Go inactive - align him lastly - provide offsetting
        InactivePeople.AddLast( person.LLNode );
        person.SetCombat( DuringCombat );

        // Calculate inactive_sum
        InactivePeopleHPSum += person.HPFracture;
      }
    }

    if ( fromSquad )
    {
      // The longer tile life-drain timer of the two squads is kept.
      LifeTakingByTileTimer = Mathf.Max( LifeTakingByTileTimer, fromSquad.LifeTakingByTileTimer );

      // The move effect passes over only once the other squad has nobody left walking in.
      if ( !MoveEffect && fromSquad.MoveEffect && fromSquad.InactivePeople.Count <= 0 )
      {
        MoveEffect = fromSquad.MoveEffect;
        MoveEffect.transform.parent = this.transform;

        fromSquad.MoveEffect = null;
      }
      
      if ( fromSquad.Killed ||
           fromSquad.People.Count + fromSquad.InactivePeople.Count <= 0 )
      {
        // Items move over only when the other squad was killed or is empty.
        CYEItem[] items = fromSquad.GetComponentsInChildren<CYEItem>();
        if ( items != null )
          foreach ( CYEItem item in items )
            item.transform.parent = this.transform;
      }

      if ( fromSquad.MovementTargetSquadFlag )
      {
        SetNewMovementTargetSquadFlag( fromSquad.MovementTargetSquadFlag.gameObject );
        fromSquad.MovementTargetSquadFlag = null;
      }
    }

    // Active HP is normalized last so no active soldier stays partial except the tail.
    CleanListOfPeople( People );
    UpdateHPSum();

    // Przeorganizuj oddział w trakcie walki, jeśli dołączono ludzi
    if ( starterPacket )
    {
      ReorganizeSquadDuringBattle( );
    }
  }
  #endregion

}
