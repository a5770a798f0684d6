/*
 * Carries out the removal side of the board: which candies die, when they die, and what each kind
 * of cell turns into. DestroyCandy is the hub. It plays the exit visuals through DestructionFX,
 * clears jelly, then rewrites the cell's type and modifier by kind. Through BlastNearbyCells it
 * calls itself on neighbours, so one hit can spread across the board. Each cell's deathDelay, in
 * seconds, schedules its sounds, particles and shrink, and each blast step passes it on with 0.05
 * s added, so a cascade plays out as a ripple. IceBombBlast and BoardBombBlast apply the two bomb
 * kinds, and DestroyAll marks single cells with a random delay and a trail from colourBombPos.
 */
using UnityEngine;

public partial class Match3 : MonoBehaviour {
    /// <summary>
    /// Flags the four orthogonal neighbours of pos with matchNearby by walking one Int2 around the
    /// cell, in the order x-1, y+1, x+1, y-1. Off-board neighbours are skipped. When pos is iced, a
    /// Marshmallow neighbour is not flagged; otherwise every valid neighbour is.
    /// </summary>
    private void MarkNearbyCells(Int2 pos) {
        Int2 cell = new Int2(pos.x, pos.y);
        --cell.x;
        bool sourceIced = false;
        if (this.IsIce(pos)) {
            sourceIced = true;
        }
        if (this.IsValidIndex(cell)) {
            if (this.GetCandy(cell).modifier != Match3.CandyModifier.Marshmallow || !sourceIced) {
                this.GetCandy(cell).matchNearby = true;
            }
        }
        // The moves are cumulative. From (x-1, y) these two steps reach (x, y+1), the next pair
        // reaches (x+1, y) and the last pair (x, y-1), so reordering them changes which cells are
        // visited.
        ++cell.x;
        ++cell.y;
        if (this.IsValidIndex(cell)) {
            if (this.GetCandy(cell).modifier != Match3.CandyModifier.Marshmallow || !sourceIced) {
                this.GetCandy(cell).matchNearby = true;
            }
        }
        ++cell.x;
        --cell.y;
        if (this.IsValidIndex(cell)) {
            if (this.GetCandy(cell).modifier != Match3.CandyModifier.Marshmallow || !sourceIced) {
                this.GetCandy(cell).matchNearby = true;
            }
        }
        --cell.x;
        --cell.y;
        if (this.IsValidIndex(cell)) {
            if (this.GetCandy(cell).modifier != Match3.CandyModifier.Marshmallow || !sourceIced) {
                this.GetCandy(cell).matchNearby = true;
            }
        }
    }
    /// <summary>
    /// Spreads a destruction from pos to its four orthogonal neighbours, in the same x-1, y+1, x+1,
    /// y-1 order as MarkNearbyCells. When DestructionTriggersNearbyCandies rejects pos, nothing
    /// happens, not even the blastNearby flag. Each valid neighbour gets blastNearby. If it also
    /// passes IsDestroyedByNearbyBlast and its delay is below the blast delay, an iced neighbour
    /// only loses its ice. Any other neighbour is marked and destroyed through DestroyCandy, which
    /// may call back here for it.
    /// </summary>
    private void BlastNearbyCells(Int2 pos) {
        Int2 cell = new Int2(pos.x, pos.y);
        --cell.x;
        float blastDelay = 0f;
        if (this.DestructionTriggersNearbyCandies(pos)) {
            // Each step adds 0.05 s to the source's delay. A source dying at 0.20 s hits its
            // neighbours at 0.25 s, and any cells they blast die at 0.30 s.
            blastDelay = this.GetCandy(pos).deathDelay + 0.05f;
            if (this.IsValidIndex(cell)) {
                this.GetCandy(cell).blastNearby = true;
                // A neighbour already set to die at or after blastDelay is left alone. This stops
                // re-entry through DestroyCandy, which calls back into this method, so two
                // adjacent blasters cannot recurse forever: each step needs a strictly larger
                // delay.
                if (this.GetCandy(cell).deathDelay < blastDelay && this.IsDestroyedByNearbyBlast(cell)) {
                    if (this.IsIce(cell)) {
                        // The ice absorbs the blast, and the neighbour keeps its candy and its old
                        // deathDelay.
                        this.UnFreeze(cell);
                    } else {
                        // destroyThis and the new deathDelay must be set before DestroyCandy runs,
                        // because it reads the delay for its effects and for the next blast step.
                        this.GetCandy(cell).destroyThis = true;
                        this.GetCandy(cell).deathDelay = blastDelay;
                        this.DestroyCandy(cell);
                    }
                }
            }
            ++cell.x;
            ++cell.y;
            if (this.IsValidIndex(cell)) {
                this.GetCandy(cell).blastNearby = true;
                if (this.GetCandy(cell).deathDelay < blastDelay && this.IsDestroyedByNearbyBlast(cell)) {
                    if (this.IsIce(cell)) {
                        this.UnFreeze(cell);
                    } else {
                        this.GetCandy(cell).destroyThis = true;
                        this.GetCandy(cell).deathDelay = blastDelay;
                        this.DestroyCandy(cell);
                    }
                }
            }
            ++cell.x;
            --cell.y;
            if (this.IsValidIndex(cell)) {
                this.GetCandy(cell).blastNearby = true;
                if (this.GetCandy(cell).deathDelay < blastDelay && this.IsDestroyedByNearbyBlast(cell)) {
                    if (this.IsIce(cell)) {
                        this.UnFreeze(cell);
                    } else {
                        this.GetCandy(cell).destroyThis = true;
                        this.GetCandy(cell).deathDelay = blastDelay;
                        this.DestroyCandy(cell);
                    }
                }
            }
            --cell.x;
            --cell.y;
            if (this.IsValidIndex(cell)) {
                this.GetCandy(cell).blastNearby = true;
                if (this.GetCandy(cell).deathDelay < blastDelay && this.IsDestroyedByNearbyBlast(cell)) {
                    if (this.IsIce(cell)) {
                        this.UnFreeze(cell);
                    } else {
                        this.GetCandy(cell).destroyThis = true;
                        this.GetCandy(cell).deathDelay = blastDelay;
                        this.DestroyCandy(cell);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Decides whether destroying the cell at pos can blast its neighbours. It starts from true and
    /// turns false for the eleven modifiers listed below and for any iced cell. Every other
    /// modifier, Normal and the striped kinds included, triggers.
    /// </summary>
    private bool DestructionTriggersNearbyCandies(Int2 pos) {
        bool triggersNearby = true;
        switch (this.GetCandy(pos).modifier) {
            case Match3.CandyModifier.PawPrint: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.Meringe: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.Meringe2: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.Meringe3: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.SugarCube: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.MetalWall: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.Liquorice: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.Marshmallow: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.BoardBomb: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.Locked: {
                triggersNearby = false;
                break;
            }
            case Match3.CandyModifier.IceBomb: {
                triggersNearby = false;
                break;
            }
        }
        // Ice overrides the modifier check, so an iced candy never spreads a blast, whatever its
        // kind.
        if (this.IsIce(pos)) {
            triggersNearby = false;
        }
        return triggersNearby;
    }
    /// <summary>
    /// Runs ReArrayFcn with TriggerCandies and repeats as long as it returns true, stopping after
    /// the first pass that reports false. Each repeat is a nested call, so stack depth grows with
    /// the number of passes.
    /// </summary>
    private void SearchAndTrigger() {
        if (this.ReArrayFcn(new Match3.redel(this.TriggerCandies))) {
            this.SearchAndTrigger();
        }
    }
    /// <summary>
    /// Marks one cell for removal and returns whether DestroyedBySpecialCandy held for it. An
    /// invalid pos does nothing and returns false. The method only sets destroyThis and deathDelay
    /// and spawns a trail; it does not call DestroyCandy.
    /// </summary>
    private bool DestroyAll(Int2 pos) {
        bool hitBySpecial = false;
        if (this.IsValidIndex(pos)) {
            this.GetCandy(pos).destroyThis = true;
            // A ColourBomb keeps its existing deathDelay. Every other candy gets a random one from
            // 0 to 2 seconds, so a sweep pops cells at scattered times instead of all at once.
            if (this.GetCandy(pos).modifier != Match3.CandyModifier.ColourBomb) {
                this.GetCandy(pos).deathDelay = UnityEngine.Random.value * 2f;
            }
            if (this.DestroyedBySpecialCandy(pos)) {
                hitBySpecial = true;
            }
            // The trail is visual only: bot runs skip it, as do cells for which IsInvincible
            // holds.
            if (!this.isBot) {
                if (!this.IsInvincible(pos)) {
                    // The trail starts at the colour bomb's cell, not at pos, and is aimed at pos.
                    Vector3 trailPos = this.IndexToWorld(this.colourBombPos);
                    trailPos.z = -0.1f;
                    GameObject trail = Object.Instantiate(this.trailFX, trailPos, Quaternion.identity) as GameObject;
                    PolyTrailMoveTo polyTrailMoveTo = trail.GetComponent<PolyTrailMoveTo>();
                    if (polyTrailMoveTo) {
                        trailPos = this.IndexToWorld(pos);
                        trailPos.z = -0.1f;
                        // The time passed is now + deathDelay − duration − 0.1. With deathDelay
                        // 1.2 and duration 0.5 that is now + 0.6, which is duration + 0.1 seconds
                        // before the candy's death time.
                        polyTrailMoveTo.SetTarget(trailPos, UnityEngine.Time.time + this.GetCandy(pos).deathDelay - (polyTrailMoveTo.duration + 0.1f));
                    }
                    // The trail object is removed 1.5 s after the candy's death time.
                    Object.Destroy(trail, this.GetCandy(pos).deathDelay + 1.5f);
                }
            }
        }
        return hitBySpecial;
    }
    /// <summary>
    /// Applies one hit to the cell at pos and rewrites what the cell holds. Ice is consumed first:
    /// a non-invincible iced cell loses its ice and keeps its candy, and iced fortune cookies and
    /// costume containers return early the same way. Otherwise the exit visuals run, jelly is
    /// removed, and neighbours may be blasted. The switch below then peels a layer, turns the
    /// modifier into a triggered form, unlocks the candy, or empties and scores the cell. For a
    /// valid pos, destroyThis and destroySpecial end false on every path.
    /// </summary>
    private void DestroyCandy(Int2 pos) {
        if (this.IsValidIndex(pos)) {
            // A cell for which IsInvincible holds skips the destroy block below, so if it is iced,
            // this unfreeze is the only change to its contents.
            if (this.IsInvincible(pos) && this.IsIce(pos)) {
                this.UnFreeze(pos);
            }
            switch (this.GetCandy(pos).modifier) {
                // This switch is not gated by IsInvincible, so fortune cookies and costume
                // containers react to the hit even when the invincibility test below would skip
                // them.
                case Match3.CandyModifier.FortuneCookie: {
                    // The ice takes the hit and the container stays closed. The flags are cleared
                    // here because the return skips the clearing at the end.
                    if (this.IsIce(pos)) {
                        this.UnFreeze(pos);
                        this.GetCandy(pos).destroyThis = false;
                        this.GetCandy(pos).destroySpecial = false;
                        return;
                    }
                    // FortuneCookieOpened sees the raised delay. A cookie that also reaches the
                    // FortuneCookie case of the second switch gets another 0.5 s: hit at 0.2 s, it
                    // is opened with 0.7 s and, without any waypoint extension, dies at 1.2 s.
                    this.GetCandy(pos).deathDelay += 0.5f;
                    this.FortuneCookieOpened(pos);
                    break;
                }
                case Match3.CandyModifier.CostumeContainer: {
                    if (this.IsIce(pos)) {
                        this.UnFreeze(pos);
                        this.GetCandy(pos).destroyThis = false;
                        this.GetCandy(pos).destroySpecial = false;
                        return;
                    }
                    // Same pattern as the cookie, but with 1.5 s in each switch, so a container
                    // hit at 0 s that reaches both ends at 3.0 s.
                    this.GetCandy(pos).deathDelay += 1.5f;
                    this.CostumeContainerOpened(pos);
                    break;
                }
            }
            if (!this.IsInvincible(pos)) {
                // Ice absorbs the hit and the candy stays; isMoveHuman is set, as it is when a
                // lock breaks below.
                if (this.IsIce(pos)) {
                    this.UnFreeze(pos);
                    this.isMoveHuman = true;
                } else {
                    // DestructionFX runs first because it can raise deathDelay, for candies still
                    // on waypoints and for locked ones, and BlastNearbyCells bases the neighbours'
                    // delay on that raised value. Both also read the modifier the cell had when
                    // hit, which the switch below overwrites.
                    this.DestructionFX(pos);
                    this.RemoveJellyAt(pos, pos);
                    // A candy removed as part of a nearby match blasts its neighbours only when
                    // destroySpecial is set. Candies removed any other way always try to.
                    if (!this.IsDestroyedByNearbyMatch(pos) || this.GetCandy(pos).destroySpecial) {
                        this.BlastNearbyCells(pos);
                    }
                    // PawPrint has no case of its own in the switch below, so after setting this
                    // flag it falls to the default branch and is scored and emptied.
                    if (this.GetCandy(pos).modifier == Match3.CandyModifier.PawPrint) {
                        this.wasChocolateCleared = true;
                    }
                    switch (this.GetCandy(pos).modifier) {
                        // Meringe3, Meringe2 and Meringe form layers, and each hit peels one: 3
                        // becomes 2, 2 becomes Meringe, and the last layer is handled here.
                        case Match3.CandyModifier.Meringe: {
                            Debug.LogWarning("Match3::DestroyCandy Meringe");
                            // With type Red the last layer leaves an EmptyCell. With any other
                            // type the candy keeps its colour and becomes modifier None.
                            if (this.GetCandy(pos).type == Match3.CandyType.Red) {
                                this.GetCandy(pos).type = Match3.CandyType.None;
                                this.GetCandy(pos).modifier = Match3.CandyModifier.EmptyCell;
                            } else {
                                this.GetCandy(pos).modifier = Match3.CandyModifier.None;
                            }
                            // The sound plays only if this death falls after the current cooldown
                            // end. The cooldown then runs SFXdurationDough seconds from now, so
                            // many layers breaking together give one sound.
                            if (UnityEngine.Time.time + this.GetCandy(pos).deathDelay > this.SFXnextDough && PlayerProfile.soundVolume > 0) {
                                this.SFXnextDough = UnityEngine.Time.time + this.SFXdurationDough;
                                // The sound is delayed by deathDelay, the same amount as the
                                // particle burst below, so the two line up.
                                FXSoundManager.Instance.PlaySound("pu_cookie", this.GetCandy(pos).deathDelay, 1);
                            }
                            Vector3 fxPos = this.IndexToWorld(pos);
                            fxPos.z -= 0.2f;
                            if (!this.isBot) {
                                GameObject fx = Object.Instantiate(this.cookieFX, fxPos, Quaternion.identity) as GameObject;
                                // A startDelay equal to deathDelay keeps the burst in step with
                                // the candy's scheduled death.
                                fx.particleSystem.startDelay = this.GetCandy(pos).deathDelay;
                                fx.particleSystem.Play();
                            }
                            break;
                        }
                        case Match3.CandyModifier.Meringe2: {
                            Debug.LogWarning("Match3::DestroyCandy Meringe2");
                            // One hit takes Meringe2 down to Meringe and leaves the type
                            // untouched.
                            this.GetCandy(pos).modifier = Match3.CandyModifier.Meringe;
                            if (UnityEngine.Time.time + this.GetCandy(pos).deathDelay > this.SFXnextDough && PlayerProfile.soundVolume > 0) {
                                this.SFXnextDough = UnityEngine.Time.time + this.SFXdurationDough;
                                FXSoundManager.Instance.PlaySound("pu_choco_layour", this.GetCandy(pos).deathDelay, 1);
                            }
                            Vector3 fxPos = this.IndexToWorld(pos);
                            fxPos.z -= 0.2f;
                            if (!this.isBot) {
                                GameObject fx = Object.Instantiate(this.cookieFX2, fxPos, Quaternion.identity) as GameObject;
                                fx.particleSystem.startDelay = this.GetCandy(pos).deathDelay;
                                fx.particleSystem.Play();
                            }
                            break;
                        }
                        case Match3.CandyModifier.Meringe3: {
                            Debug.LogWarning("Match3::DestroyCandy Meringe3");
                            this.GetCandy(pos).modifier = Match3.CandyModifier.Meringe2;
                            if (UnityEngine.Time.time + this.GetCandy(pos).deathDelay > this.SFXnextDough && PlayerProfile.soundVolume > 0) {
                                this.SFXnextDough = UnityEngine.Time.time + this.SFXdurationDough;
                                FXSoundManager.Instance.PlaySound("pu_choco_layour", this.GetCandy(pos).deathDelay, 1);
                            }
                            Vector3 fxPos = this.IndexToWorld(pos);
                            fxPos.z -= 0.2f;
                            if (!this.isBot) {
                                GameObject fx = Object.Instantiate(this.cookieFX3, fxPos, Quaternion.identity) as GameObject;
                                fx.particleSystem.startDelay = this.GetCandy(pos).deathDelay;
                                fx.particleSystem.Play();
                            }
                            break;
                        }
                        // A sugar cube is removed in one hit and leaves an empty cell.
                        case Match3.CandyModifier.SugarCube: {
                            this.GetCandy(pos).type = Match3.CandyType.None;
                            this.GetCandy(pos).modifier = Match3.CandyModifier.EmptyCell;
                            if (UnityEngine.Time.time + this.GetCandy(pos).deathDelay > this.SFXnextDough && PlayerProfile.soundVolume > 0) {
                                this.SFXnextDough = UnityEngine.Time.time + this.SFXdurationDough;
                                FXSoundManager.Instance.PlaySound("pu_choco_layour", this.GetCandy(pos).deathDelay, 1);
                            }
                            Vector3 fxPos = this.IndexToWorld(pos);
                            fxPos.z -= 0.2f;
                            if (!this.isBot) {
                                GameObject fx = Object.Instantiate(this.cookieFX2, fxPos, Quaternion.identity) as GameObject;
                                fx.particleSystem.startDelay = this.GetCandy(pos).deathDelay;
                                fx.particleSystem.Play();
                            }
                            break;
                        }
                        // Liquorice is cleared in one hit and plays both dough bursts on top of
                        // each other.
                        case Match3.CandyModifier.Liquorice: {
                            Debug.LogWarning("Match3::DestroyCandy Liquorice");
                            this.GetCandy(pos).type = Match3.CandyType.None;
                            this.GetCandy(pos).modifier = Match3.CandyModifier.EmptyCell;
                            if (UnityEngine.Time.time + this.GetCandy(pos).deathDelay > this.SFXnextDough && PlayerProfile.soundVolume > 0) {
                                Debug.Log("Playing cookie sound!");
                                this.SFXnextDough = UnityEngine.Time.time + this.SFXdurationDough;
                                FXSoundManager.Instance.PlaySound("pu_cookie", this.GetCandy(pos).deathDelay, 1);
                            }
                            Vector3 fxPos = this.IndexToWorld(pos);
                            fxPos.z -= 0.2f;
                            if (!this.isBot) {
                                GameObject fx = Object.Instantiate(this.cookieFX2, fxPos, Quaternion.identity) as GameObject;
                                fx.particleSystem.startDelay = this.GetCandy(pos).deathDelay;
                                fx.particleSystem.Play();
                                GameObject cookieFx = Object.Instantiate(this.cookieFX, fxPos, Quaternion.identity) as GameObject;
                                cookieFx.particleSystem.startDelay = this.GetCandy(pos).deathDelay;
                                cookieFx.particleSystem.Play();
                            }
                            break;
                        }
                        // The bomb is not removed here. It becomes BoardBombTriggered and its
                        // model is rebuilt to show that state.
                        case Match3.CandyModifier.BoardBomb: {
                            this.GetCandy(pos).modifier = Match3.CandyModifier.BoardBombTriggered;
                            this.CreateCandyModel(pos, 0f);
                            break;
                        }
                        // Destroyed by a special, a Marshmallow is kept as MarshmallowTriggered; a
                        // plain hit empties the cell.
                        case Match3.CandyModifier.Marshmallow: {
                            if (this.GetCandy(pos).destroySpecial) {
                                this.GetCandy(pos).modifier = Match3.CandyModifier.MarshmallowTriggered;
                            } else {
                                this.GetCandy(pos).type = Match3.CandyType.None;
                                this.GetCandy(pos).modifier = Match3.CandyModifier.EmptyCell;
                            }
                            break;
                        }
                        case Match3.CandyModifier.FortuneCookie: {
                            this.GetCandy(pos).deathDelay += 0.5f;
                            this.GetCandy(pos).type = Match3.CandyType.None;
                            this.GetCandy(pos).modifier = Match3.CandyModifier.EmptyCell;
                            break;
                        }
                        case Match3.CandyModifier.CostumeContainer: {
                            this.GetCandy(pos).deathDelay += 1.5f;
                            this.GetCandy(pos).type = Match3.CandyType.None;
                            this.GetCandy(pos).modifier = Match3.CandyModifier.EmptyCell;
                            break;
                        }
                        // A lock breaks in one hit. Its ice effect starts 0.15 s after the death
                        // delay, the candy stays with modifier None, and isMoveHuman is set.
                        case Match3.CandyModifier.Locked: {
                            if (!this.isBot) {
                                Vector3 fxPos = this.IndexToWorld(pos);
                                fxPos.z -= 0.2f;
                                GameObject fx = Object.Instantiate(this.iceFX, fxPos, Quaternion.identity) as GameObject;
                                float fxDelay = this.GetCandy(pos).deathDelay + 0.15f;
                                fx.particleSystem.startDelay = fxDelay;
                                fx.particleSystem.Play();
                                if (fx.transform.childCount > 0) {
                                    // The child's AutoDestruct timer gets the same delay as the
                                    // burst's start.
                                    fx.transform.GetChild(0).GetComponent<AutoDestruct>().duration = fxDelay;
                                    fx.transform.GetChild(0).GetComponent<AutoDestruct>().enabled = true;
                                }
                            }
                            this.GetCandy(pos).modifier = Match3.CandyModifier.None;
                            this.isMoveHuman = true;
                            break;
                        }
                        // Like BoardBomb, the modifier switches to its triggered form and the
                        // model is redrawn.
                        case Match3.CandyModifier.IceBomb: {
                            this.GetCandy(pos).modifier = Match3.CandyModifier.IceBombTriggered;
                            this.CreateCandyModel(pos, 0f);
                            break;
                        }
                        default: {
                            // Covers ordinary candies and any modifier without its own case. The
                            // score floats up at the death time, is added to targetScore, and the
                            // level receives the rounded total.
                            this.CreateFloatingScore(pos, Mathf.RoundToInt(this.GetCandy(pos).score), this.GetCandy(pos).type, this.GetCandy(pos).deathDelay);
                            this.targetScore += this.GetCandy(pos).score;
                            this.level.SetScore(Mathf.RoundToInt(this.targetScore));
                            // Only Normal, VStriped, HStriped and Wrapped candies count towards
                            // the level's colour tally, using the index TypeToIndex gives for
                            // their type.
                            if (this.GetCandy(pos).modifier == Match3.CandyModifier.Normal || this.GetCandy(pos).modifier == Match3.CandyModifier.VStriped || this.GetCandy(pos).modifier == Match3.CandyModifier.HStriped || this.GetCandy(pos).modifier == Match3.CandyModifier.Wrapped) {
                                this.level.CandyRemoved(this.TypeToIndex(this.GetCandy(pos).type));
                            }
                            this.GetCandy(pos).type = Match3.CandyType.None;
                            this.GetCandy(pos).modifier = Match3.CandyModifier.EmptyCell;
                            break;
                        }
                    }
                    // Rebuilds the cell's model from the type and modifier the switch just wrote.
                    this.CreateCandyModel(pos, 0f);
                }
            }
            // Cleared here whether or not the cell was destroyed, invincible cells included.
            this.GetCandy(pos).destroyThis = false;
            this.GetCandy(pos).destroySpecial = false;
        }
    }
    /// <summary>
    /// Freezes the eight cells around pos and plays an ice burst at each. The 3 × 3 block of radius
    /// 1 is visited row by row and the centre is skipped. An un-iced valid cell is frozen at once,
    /// but its ice graphic is hidden and shown after a staggered delay. A cell already iced
    /// vibrates instead.
    /// </summary>
    private void IceBombBlast(Int2 pos) {
        int radius = 1;
        Int2 cell = new Int2(pos.x, pos.y);
        int cellNumber = 0;
        // The snowflake sound plays at most once per 0.25 s and starts 0.5 s late, however many
        // ice bombs go off.
        if (PlayerProfile.soundVolume > 0 && UnityEngine.Time.time > this.SFXnextSnowflake) {
            this.SFXnextSnowflake = UnityEngine.Time.time + 0.25f;
            FXSoundManager.Instance.PlaySound("pu_snowflake", 0.5f, -1);
        }
        for (int i = pos.y - radius; i < pos.y + radius + 1; i++) {
            for (int j = pos.x - radius; j < pos.x + radius + 1; j++) {
                // cellNumber counts all nine cells of the block, the centre and invalid cells included,
                // so it stays in step with the fixed order table.
                cellNumber++;
                cell.x = j;
                cell.y = i;
                if (j != pos.x || i != pos.y) {
                    if (this.IsValidIndex(cell)) {
                        float appearDelay = 0f;
                        // cellNumber runs 1 to 9 row by row, so 1 is (x-1, y-1), 3 is (x+1, y-1),
                        // 7 is (x-1, y+1) and 9 is (x+1, y+1). The table maps each position to a
                        // rank from 0 to 8 that orders when its ice appears.
                        switch (cellNumber) {
                            case 1: {
                                appearDelay = 4f;
                                break;
                            }
                            case 2: {
                                appearDelay = 8f;
                                break;
                            }
                            case 3: {
                                appearDelay = 2f;
                                break;
                            }
                            case 4: {
                                appearDelay = 6f;
                                break;
                            }
                            case 5: {
                                appearDelay = 0f;
                                break;
                            }
                            case 6: {
                                appearDelay = 7f;
                                break;
                            }
                            case 7: {
                                appearDelay = 1f;
                                break;
                            }
                            case 8: {
                                appearDelay = 3f;
                                break;
                            }
                            case 9: {
                                appearDelay = 5f;
                                break;
                            }
                        }
                        // Rank becomes seconds as 0.5 + rank × 0.055. Cell 7 (rank 1) appears at
                        // 0.555 s, cell 2 (rank 8) at 0.94 s.
                        appearDelay = 0.5f + appearDelay * 0.055f;
                        if (!this.IsIce(cell)) {
                            this.Freeze(cell);
                            // The cell is frozen in game state at once. Its ice model, found under
                            // the mask object, is hidden and revealed later through Appear, so
                            // only the visuals are staggered.
                            IceStaggerAppear iceAppear = this.GetMask(cell).obj.gameObject.GetComponentInChildren<IceStaggerAppear>();
                            if (iceAppear) {
                                iceAppear.Invoke("Appear", appearDelay);
                                iceAppear.gameObject.renderer.enabled = false;
                            }
                        } else {
                            // An already iced cell is not frozen again; its ice is shaken instead,
                            // using the same stagger delay.
                            IceVibrate iceVibrate = this.GetMask(cell).obj.transform.GetComponentInChildren<IceVibrate>();
                            if (iceVibrate) {
                                iceVibrate.Play(2f, appearDelay);
                            }
                        }
                    }
                    // This block is outside the IsValidIndex test, so it runs for every
                    // surrounding position, on the board or not.
                    if (!this.isBot) {
                        Vector3 fxPos = this.IndexToWorld(cell);
                        fxPos.z -= 0.2f;
                        GameObject fx = Object.Instantiate(this.iceFX, fxPos, Quaternion.identity) as GameObject;
                        fx.particleSystem.startDelay = 0f;
                        fx.particleSystem.Play();
                        // The burst starts at once, and its first child, if any, is destroyed.
                        if (fx.transform.childCount > 0) {
                            Object.Destroy(fx.transform.GetChild(0).gameObject);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Turns the cell at pos into a boundary after a board bomb goes off, handing its roles on
    /// first. Jelly under it is reported as cleared, and a spawn point passes its spawn flags to
    /// the cell at y-1. An exit moves to the first valid non-boundary cell found at y+1, y+2 and
    /// onward, and portal links through pos are cut at both ends. The mask type, candy and flags of
    /// pos are reset only afterwards, because every handover reads them.
    /// </summary>
    private void BoardBombBlast(Int2 pos) {
        Int2 cell = new Int2(pos.x, pos.y);
        // Any of the four jelly mask types counts, and the next move waits 0.9 s. At this point
        // cell still equals pos.
        if (this.GetMask(pos).type == Match3.MaskType.IceJelly1 || this.GetMask(pos).type == Match3.MaskType.IceJelly2 || this.GetMask(pos).type == Match3.MaskType.Jelly1 || this.GetMask(pos).type == Match3.MaskType.Jelly2) {
            this.SetNextMoveToAt(UnityEngine.Time.time + 0.9f);
            this.level.JellyCleared(cell);
        }
        if (this.GetMask(pos).isSpawnPoint) {
            cell = new Int2(pos.x, pos.y - 1);
            if (this.IsValidIndex(cell)) {
                // Flags are merged with OR, so the receiving cell keeps every spawn ability it had
                // and gains those of pos. Since pos is a spawn point here, the receiver always
                // becomes one and is added to spawnPoints.
                this.GetMask(cell).isSpawnPoint = (this.GetMask(cell).isSpawnPoint || this.GetMask(pos).isSpawnPoint);
                this.GetMask(cell).canSpawnIngredients = (this.GetMask(cell).canSpawnIngredients || this.GetMask(pos).canSpawnIngredients);
                this.GetMask(cell).canSpawnGobstoppers = (this.GetMask(cell).canSpawnGobstoppers || this.GetMask(pos).canSpawnGobstoppers);
                this.GetMask(cell).canSpawnGobstoppers100 = (this.GetMask(cell).canSpawnGobstoppers100 || this.GetMask(pos).canSpawnGobstoppers100);
                this.GetMask(cell).canSpawnCookies = (this.GetMask(cell).canSpawnCookies || this.GetMask(pos).canSpawnCookies);
                this.GetMask(cell).canSpawnEggs = (this.GetMask(cell).canSpawnEggs || this.GetMask(pos).canSpawnEggs);
                this.GetMask(cell).canSpawnBombs = (this.GetMask(cell).canSpawnBombs || this.GetMask(pos).canSpawnBombs);
                if (this.GetMask(cell).isSpawnPoint) {
                    this.spawnPoints.Add(new Int2(cell.x, cell.y));
                }
            }
        }
        if (!this.isBot) {
            // The BurstFX on the candy's first child gets this board as mainState before Play is
            // called.
            this.GetCandy(pos).obj.transform.GetChild(0).gameObject.GetComponent<BurstFX>().mainState = this;
            this.GetCandy(pos).obj.transform.GetChild(0).gameObject.GetComponent<BurstFX>().Play();
        }
        // cell is reused for the exit scan, starting at y+1.
        cell = new Int2(pos.x, pos.y + 1);
        bool exitPlaced = false;
        if (this.GetMask(pos).isExit) {
            // Moves and array checks are held back 1.15 s while the exit moves.
            this.SetNextMoveToAt(UnityEngine.Time.time + 1.15f);
            this.SetNextArrayCheck(UnityEngine.Time.time + 1.15f);
            // The scan steps along increasing y until a valid non-boundary cell becomes the exit
            // and is added to exitPoints. If it walks off the board first, no exit is placed and
            // the exit of pos is gone once its flags are cleared below.
            while (this.IsValidIndex(cell) && !exitPlaced) {
                if (this.IsValidIndex(cell) && !this.IsBoundary(cell)) {
                    this.GetMask(cell).isExit = (this.GetMask(cell).isExit || this.GetMask(pos).isExit);
                    if (this.GetMask(cell).isExit) {
                        this.exitPoints.Add(new Int2(cell.x, cell.y));
                        exitPlaced = true;
                    }
                }
                if (!exitPlaced) {
                    cell.y++;
                }
            }
        }
        if (this.GetMask(pos).isPortalAbove) {
            // The linked cell's opposite portal flag is cleared too, so neither end still refers
            // to pos.
            this.GetMask(this.GetMask(pos).portalAbove).isPortalBelow = false;
            this.GetMask(pos).isPortalAbove = false;
        }
        if (this.GetMask(pos).isPortalBelow) {
            this.GetMask(this.GetMask(pos).portalBelow).isPortalAbove = false;
            this.GetMask(pos).isPortalBelow = false;
        }
        // A former spawn point becomes a plain Boundary; any other cell becomes
        // BoundaryFallThrough.
        if (this.GetMask(pos).isSpawnPoint) {
            this.GetMask(pos).type = Match3.MaskType.Boundary;
        } else {
            this.GetMask(pos).type = Match3.MaskType.BoundaryFallThrough;
        }
        this.GetCandy(pos).type = Match3.CandyType.Red;
        this.GetCandy(pos).modifier = Match3.CandyModifier.None;
        this.GetMask(pos).isSpawnPoint = false;
        this.GetMask(pos).canSpawnIngredients = false;
        this.GetMask(pos).canSpawnGobstoppers = false;
        this.GetMask(pos).canSpawnGobstoppers100 = false;
        this.GetMask(pos).canSpawnCookies = false;
        this.GetMask(pos).canSpawnEggs = false;
        this.GetMask(pos).canSpawnBombs = false;
        this.GetMask(pos).isExit = false;
    }
    /// <summary>
    /// Runs CreateMaskModel through ArrayFcn at most once per 0.5 s. A call within 0.5 s of the
    /// last accepted one is dropped, not deferred, so changes made in that window need a later call
    /// to show.
    /// </summary>
    public void RedrawBoard() {
        if (UnityEngine.Time.time > this.lastBoardRedraw + 0.5f) {
            this.lastBoardRedraw = UnityEngine.Time.time;
            this.ArrayFcn(new Match3.del(this.CreateMaskModel));
        }
    }
    /// <summary>
    /// Replaces a dying candy's visuals with a separate candyDestroyer object that animates the
    /// death, and may lengthen the candy's deathDelay. The destroyer starts at the candy's current
    /// position, copies its waypoints, takes over its child models and shrinks after deathDelay.
    /// For ingredients, eggs and collectables it glides to a point under the cell. The whole method
    /// is skipped for bots and when dontDestroyThings is set, and then deathDelay is unchanged.
    /// </summary>
    private void DestructionFX(Int2 pos) {
        if (!this.isBot && !this.dontDestroyThings) {
            Vector3 vector = this.GetCandy(pos).obj.transform.position;
            GameObject destroyer = Object.Instantiate(this.candyDestroyer, vector, Quaternion.Euler(0f, 0f, 0f)) as GameObject;
            ShrinkAndDestroy shrinkAndDestroy = destroyer.GetComponent<ShrinkAndDestroy>();
            TranslateCandy translateCandy = destroyer.GetComponent<TranslateCandy>();
            translateCandy.CopyWaypoints(this.GetCandy(pos).obj.GetComponent<TranslateCandy>());
            // Each waypoint beyond the first adds 0.1 s, so four waypoints add 0.3 s. DestroyCandy
            // passes the raised value on to blasted neighbours.
            if (translateCandy.waypoints.Count > 1) {
                this.GetCandy(pos).deathDelay += (translateCandy.waypoints.Count - 1f) * 0.1f;
            }
            if (this.GetCandy(pos).obj) {
                // The loop runs once per original child and always takes child 0, because
                // reparenting removes it from the candy and shifts the rest down.
                for (int i = this.GetCandy(pos).obj.transform.childCount; i > 0; i--) {
                    if (this.GetCandy(pos).modifier != Match3.CandyModifier.Locked) {
                        this.GetCandy(pos).obj.transform.GetChild(0).parent = destroyer.transform;
                    } else {
                        this.SetNextMoveToAt(UnityEngine.Time.time + 0.5f);
                        if (this.GetCandy(pos).obj.transform.childCount > 0) {
                            if (this.GetCandy(pos).obj.transform.GetChild(0).childCount > 0) {
                                IceVibrate iceVibrate = this.GetCandy(pos).obj.transform.GetChild(0).GetChild(0).gameObject.GetComponent<IceVibrate>();
                                if (iceVibrate) {
                                    // After this, the delay is raised to at least 0.35 s, and
                                    // ShrinkAndDestroy and any blasted neighbours use the raised
                                    // value.
                                    iceVibrate.Invoke("Play", this.GetCandy(pos).deathDelay - 0.35f);
                                }
                                this.GetCandy(pos).obj.transform.GetChild(0).GetChild(0).parent = destroyer.transform;
                                if (this.GetCandy(pos).deathDelay < 0.35f) {
                                    this.GetCandy(pos).deathDelay = 0.35f;
                                }
                            }
                        }
                    }
                }
            }
            if (shrinkAndDestroy) {
                // The shrink waits until the candy's death time.
                shrinkAndDestroy.delay = this.GetCandy(pos).deathDelay;
                switch (this.GetCandy(pos).modifier) {
                    case Match3.CandyModifier.Gobstopper: {
                        shrinkAndDestroy.popAmplitude = 0.3f;
                        break;
                    }
                    // For a BoardBomb, and for marshmallows destroyed by a special, the method
                    // returns here. Setup is not called, and the movement, the Meringe3 depth
                    // change and the removal of selectedCandyModel below are all skipped.
                    case Match3.CandyModifier.BoardBomb: {
                        shrinkAndDestroy.popAmplitude = 0f;
                        return;
                    }
                    case Match3.CandyModifier.Marshmallow: {
                        if (this.GetCandy(pos).destroySpecial) {
                            shrinkAndDestroy.popAmplitude = 0f;
                            return;
                        }
                        break;
                    }
                    case Match3.CandyModifier.MarshmallowTriggered: {
                        if (this.GetCandy(pos).destroySpecial) {
                            shrinkAndDestroy.popAmplitude = 0f;
                            return;
                        }
                        break;
                    }
                }
                shrinkAndDestroy.Setup();
            }
            if (translateCandy) {
                // The destroyer keeps the candy's current velocity and starts 0.005 s from now
                // towards the cell's world position, at its original depth.
                translateCandy.AddVelocity(translateCandy.GetVelocity(), 0f);
                translateCandy.SetStartTime(UnityEngine.Time.time + 0.005f);
                vector = new Vector3(this.IndexToWorld(pos).x, this.IndexToWorld(pos).y, vector.z);
                switch (this.GetCandy(pos).modifier) {
                    case Match3.CandyModifier.Ingredient: {
                        // Ingredients, eggs and both collectable kinds settle 0.15 below the cell
                        // centre instead.
                        vector.y -= 0.15f;
                        translateCandy.SetTargetPosition(vector);
                        Transform child = destroyer.transform.GetChild(0);
                        PolyTrailMoveTo trail = child.GetComponent<PolyTrailMoveTo>();
                        if (trail) {
                            int index = 0;
                            // The ingredient's type picks the objective slot: Red 0, Orange 1,
                            // Yellow 2; any other type uses 0.
                            switch (this.GetCandy(pos).type) {
                                case Match3.CandyType.Red: {
                                    index = 0;
                                    break;
                                }
                                case Match3.CandyType.Orange: {
                                    index = 1;
                                    break;
                                }
                                case Match3.CandyType.Yellow: {
                                    index = 2;
                                    break;
                                }
                            }
                            vector = this.level.GetObjectivePosForIngredient(index);
                            vector.x += 0.1f;
                            vector.z -= 0.1f;
                            // The offset from now is clamped to the range 0.25 to 10 s: deathDelay
                            // 1.0 gives 0.4 s, and 0.5 gives 0.25 s.
                            trail.SetTarget(vector, UnityEngine.Time.time + Mathf.Clamp(this.GetCandy(pos).deathDelay - 0.6f, 0.25f, 10f));
                            // The drop sound is throttled by SFXnextIngredientDrop and starts 0.65
                            // s late.
                            if (UnityEngine.Time.time > this.SFXnextIngredientDrop && PlayerProfile.soundVolume > 0) {
                                this.SFXnextIngredientDrop = UnityEngine.Time.time + this.SFXdurationIngredientDrop;
                                FXSoundManager.Instance.PlaySound("pu_ingredient_drop", 0.65f, 1);
                            }
                        }
                        break;
                    }
                    case Match3.CandyModifier.Egg: {
                        vector.y -= 0.15f;
                        translateCandy.SetTargetPosition(vector);
                        vector.z -= 0.2f;
                        // The egg burst is placed 0.2 in front of the target, starts at the death
                        // time and is removed 1 s later.
                        GameObject eggBurst = Object.Instantiate(this.eggFX, vector, Quaternion.identity) as GameObject;
                        eggBurst.particleSystem.startDelay = this.GetCandy(pos).deathDelay;
                        eggBurst.particleSystem.Play();
                        Object.Destroy(eggBurst, this.GetCandy(pos).deathDelay + 1f);
                        break;
                    }
                    case Match3.CandyModifier.Collectable: {
                        vector.y -= 0.15f;
                        translateCandy.SetTargetPosition(vector);
                        break;
                    }
                    case Match3.CandyModifier.Collectable2: {
                        vector.y -= 0.15f;
                        translateCandy.SetTargetPosition(vector);
                        break;
                    }
                }
            }
            // A Meringe3 destroyer is moved to depth −0.1.
            if (this.GetCandy(pos).modifier == Match3.CandyModifier.Meringe3) {
                Vector3 destroyerPos = destroyer.transform.position;
                destroyerPos.z = -0.1f;
                destroyer.transform.position = destroyerPos;
            }
            // selectedCandyModel, if set, is destroyed whenever this method gets this far.
            if (this.selectedCandyModel != null) {
                Object.Destroy(this.selectedCandyModel);
            }
        }
    }
}
