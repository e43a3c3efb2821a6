/*
 * A boss Solid: while the session's "cutscene" flag is set and a player exists, Update advances a
 * frame counter through a cycle of states: a jump, an aimed bullet spread, a dash-count screen
 * that toggles the "beam" flag, then a stream of aimed bullets. Dashing into it calls OnDashed,
 * which costs one health point unless the boss is invincible. Crossing 80 or 40 health makes it
 * invincible and sets a session flag, and other flags read at the top of Update set the phase and
 * lift the invincibility. Jump velocity moves it only while "drop" is set. At zero health it sets
 * "win" and removes itself.
 */
using System;
using Celeste;
using Monocle;
using FMOD.Studio;
using Microsoft.Xna.Framework;
using Celeste.Pico8;
using Celeste.Mod.Entities;

namespace Celeste.Mod.CheeseHelper.Code{
    [CustomEntity("CheeseHelper/boff")]
    public class Boff :Solid{
        /// <summary>
        /// Frames spent in the current attackType; some states set it negative to add a delay
        /// before their next timed step.
        /// </summary>
        public int attackTimer;
        /// <summary>
        /// State number: 0 jump, 1 spread volley, 2 dash-count screen, 3 invincible volleys, 4
        /// aimed stream, -1 defeat sequence.
        /// </summary>
        public int attackType;
        /// <summary>
        /// Starts at 0 and becomes 1 or 2 from session flags or a held golden berry; it sets fire
        /// rate and spread width.
        /// </summary>
        public int phase;
        Random rand = new Random();
        public Sprite sprite;
        SoundSource chargeSfx;
        public bool startFight;
        public float shotDir;
        /// <summary>
        /// collide is true while the last vertical move hit a solid, so landing effects play once
        /// per contact; firstCol records that the first landing has happened.
        /// </summary>
        public bool collide;
        public bool firstCol = false;
        /// <summary>
        /// Index 0 to 2 of the spot the boss stands on; each jump moves it one step, and jumpEnd is
        /// the random roll that picks the direction from the middle spot.
        /// </summary>
        public int jumpStart;
        public int jumpEnd;
        /// <summary>
        /// Set at each jump and cleared by the first landing after it, so a landing shakes the
        /// screen only once per jump.
        /// </summary>
        public bool grounded = true;
        /// <summary>
        /// While true, dashes rebound and cost no health, and Render tints the sprite with GetHue.
        /// </summary>
        public bool noHurt;

        /// <summary>
        /// Dash count the player must hold to keep the beam off during state 2, rolled from 0 to 3.
        /// </summary>
        int dashNeed;

        /// <summary>
        /// Vertical launch velocity of every jump; negative is upward.
        /// </summary>
        public const float height = -24f;

        public Vector2 velocity;

        public float cutsceneTimer;

        /// <summary>
        /// Each dash hit costs 1, so 120 hits defeat it; 80 and 40 are the invincibility
        /// thresholds.
        /// </summary>
        public int health = 120;
        
        /// <summary>
        /// The Solid is built 16 by 16, then its collider is replaced by a 16 by 32 hitbox offset 8
        /// to the left, the same body most states restore each frame.
        /// </summary>
        public Boff(EntityData data,Vector2 offset) : base(data.Position + offset, 16f, 16f, false){
            this.sprite=GFX.SpriteBank.Create("boff");
            Add(sprite);

            this.OnDashCollide=OnDashed;
            Add(chargeSfx=new SoundSource());
            Collider=new Hitbox(16f,32f,-8f,0);
        }


        private void Interact(Player player){

        }
        public override void Awake(Scene scene)
        {
            Logger.Log(LogLevel.Warn,"CheeseHelper","polyester!");
            base.Awake(this.Scene);
        }

        public override void Update(){
            Level level=this.Scene as Level;
            Player player=Engine.Scene.Tracker.GetEntity<Player>();
                // gn1 without gn2break selects phase 1 (unless a golden berry is held) and sets
                // "melvin"; gn2 selects phase 2. Either lifts invincibility; once gn2break is set
                // the gn1 branch stops, so it cannot cancel the second invincibility.
                if(level.Session.GetFlag("gn1")&&!level.Session.GetFlag("gn2break")){
                    if(!level.Session.GrabbedGolden){
                        phase=1;
                        level.Session.SetFlag("melvin");
                    }
                    noHurt=false;
                }else if(level.Session.GetFlag("gn2")){
                    phase=2;
                    noHurt=false;
                }
                // Jump velocity is integrated only while "drop" is set, even though the states
                // below assign it.
                if(level.Session.GetFlag("drop")&&player!=null){
                UpdateVelocity();}
            
            if(level.Session.GetFlag("cutscene")&&player!=null){
                // Entering the defeat state resets the timer once; the attackType check keeps it
                // from resetting on every later frame.
                if(health<=0&&attackType!=-1){
                    attackTimer=0;
                    attackType=-1;
                }
                attackTimer++;
                if(attackType==-1){
                    level.Session.SetFlag("melvin",false);
                    level.Session.SetFlag("beam",false);
                    if(attackTimer==1)
                        sprite.Play("jumpMain");
                    // After 30 frames of the defeat state it stops the music, sets "win", launches
                    // the player away from its center, freezes the game for 0.3 seconds and
                    // removes itself.
                    if(attackTimer>=30){
                        Audio.SetMusic("event:/none",true,true);
                        level.Session.SetFlag("win");
                        player.ExplodeLaunch(base.Center,false,false);
                        Audio.Play("event:/new_content/game/10_farewell/puffer_splode");
                        Audio.Play("event:/Zenravio/sounds/GnomeOutro",this.Center);
                        level.Displacement.AddBurst(this.Position,0.4f,36f,60f,0.5f,null,null);
                        level.Displacement.AddBurst(this.Position,0.4f,56f,84f,0.5f,null,null);
                        Celeste.Freeze(0.3f);
                        RemoveSelf();
                    }
                }
                // Holding a golden berry forces phase 2 every frame, and state 1 then uses its
                // fastest fire rate.
                if(level.Session.GrabbedGolden){
                    level.Session.SetFlag("melvin");
                    phase=2;
                }
                // The state blocks run in order within one frame, so a switch to a later state
                // runs that block at once with attackTimer 0, while a switch back to state 0 waits
                // a frame.
                if(attackType==0){    
                    Collider=new Hitbox(16f,32f,-8f,0);
                    if(attackTimer==90)
                        sprite.Play("jumpMain");
                    // At frame 120 the jump launches with horizontal speed 32. From spot 0 it
                    // always goes right to 1 and from spot 2 always left to 1; from spot 1 a roll
                    // of 0 goes left, 2 goes right and 1 flips a coin.
                    if(attackTimer>=120){
                        grounded=true;
                        jumpEnd=rand.Next(3);
                        Logger.Log(LogLevel.Warn,"CheeseHelper",$"Jump Start:{jumpStart}, Jump End:{jumpEnd}");
                        switch(jumpStart){
                            case 0:
                                switch(jumpEnd){
                                    case 0:
                                        velocity=new Vector2(32,height);
                                        jumpStart=1;
                                        break;
                                    case 1:
                                        velocity=new Vector2(32,height);
                                        jumpStart=1;
                                        break;
                                    case 2:
                                        velocity=new Vector2(32,height);
                                        jumpStart=1;
                                        break;
                                }
                                break;
                            case 1:
                                switch(jumpEnd){
                                    case 0:
                                        velocity=new Vector2(-32,height);
                                        jumpStart=0;
                                        break;
                                    case 1:
                                        if(rand.Next(2)==0){
                                            velocity=new Vector2(-32,height);
                                            jumpStart=0;
                                        }else{
                                            velocity=new Vector2(32,height);
                                            jumpStart=2;
                                        }
                                        break;
                                    case 2:
                                        velocity=new Vector2(32,height);
                                        jumpStart=2;
                                        break;
                                }
                                break;
                            case 2:
                                switch(jumpEnd){
                                    case 0:
                                        velocity=new Vector2(-32,height);
                                        jumpStart=1;
                                        break;
                                    case 1:
                                        velocity=new Vector2(-32,height);
                                        jumpStart=1;
                                        break;
                                    case 2:
                                        velocity=new Vector2(-32,height);
                                        jumpStart=1;
                                        break;
                                }
                                break;
                        }
                        attackTimer=0;
                        attackType=1;
                        // At most one threshold fires per jump, since each needs noHurt false:
                        // health 75 without gn1 sets gn1break, and health 35 with gn1 set but not
                        // gn2 sets gn2break. Either sends the boss to state 3 instead of state 1.
                        if(noHurt==false&&health<=80&&!level.Session.GetFlag("gn1")){
                            noHurt=true;
                            level.Session.SetFlag("gn1break",true);
                        }
                        if(noHurt==false&&health<=40&&!level.Session.GetFlag("gn2")){
                            noHurt=true;
                            level.Session.SetFlag("gn2break",true);
                        }
                        if(noHurt){
                            attackType=3;
                        }
                    }
                } 
                // Spread volley: from frame 80 it fires on every rate-th frame, with rate 12 in
                // phase 0, 9 in phase 1, 6 in phase 2 and 3 with a golden berry.
                if(attackType==1){
                    Collider=new Hitbox(16f,32f,-8f,0);
                    if(attackTimer==80){
                        sprite.Play("shootyLoop");
                    }
                    int rate=12;
                    if(phase==1){
                        rate=9;
                    }
                    if(phase==2){
                        rate=6;
                    }
                    if(level.Session.GrabbedGolden){
                        rate=3;
                    }
                    // Each volley aims from a point 16 right of and 32 above the center toward the
                    // player, plus two shots rotated by plus and minus 45, 25 or 10 degrees by
                    // phase.
                    if(attackTimer>=80&&attackTimer%rate==0&&player!=null){
                        float firstAngle=45;
                        float lastAngle=-45;
                        if(phase==1){
                            firstAngle=25;
                            lastAngle=-25;
                        }
                        if(phase==2){
                            firstAngle=10;
                            lastAngle=-10;
                        }
                        shotDir=Calc.Angle(Calc.SafeNormalize(player.Center-(this.Center+new Vector2(16,-32))));
                        // Calc.Angle returns radians; the degree offsets go through Calc.ToRad
                        // before rotating the aim vector.
                        float degree1=Calc.Angle(Calc.SafeNormalize(Calc.Rotate(player.Center-(this.Center+new Vector2(16,-32)),Calc.ToRad(firstAngle))));
                        float degree2=Calc.Angle(Calc.SafeNormalize(Calc.Rotate(player.Center-(this.Center+new Vector2(16,-32)),Calc.ToRad(lastAngle))));
                        float degree3=Calc.Angle(Calc.SafeNormalize(Calc.Rotate(player.Center-(this.Center+new Vector2(16,-32)),Calc.ToRad(firstAngle+35))));
                        float degree4=Calc.Angle(Calc.SafeNormalize(Calc.Rotate(player.Center-(this.Center+new Vector2(16,-32)),Calc.ToRad(lastAngle-35))));
                        float degree5=Calc.Angle(Calc.SafeNormalize(Calc.Rotate(player.Center-(this.Center+new Vector2(16,-32)),Calc.ToRad(firstAngle+5))));
                        float degree6=Calc.Angle(Calc.SafeNormalize(Calc.Rotate(player.Center-(this.Center+new Vector2(16,-32)),Calc.ToRad(lastAngle-5))));
                        Logger.Log(LogLevel.Warn,"CheeseHelper",$"Angle:{shotDir}");
                        Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,shotDir,$"{shotDir}",1));
                        Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,degree1,$"{degree1}",1));
                        Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,degree2,$"{degree2}",1));
                        // Phase 2 rates are 6 or 3, so every firing frame is a multiple of 3 and
                        // this always adds four shots, at plus and minus 45 and 15 degrees.
                        if(phase==2&&attackTimer%3==0){
                            Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,degree3,$"{degree3}",1));
                            Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,degree4,$"{degree4}",1));
                            Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,degree5,$"{degree5}",1));
                            Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,degree6,$"{degree6}",1));
                        }
                        chargeSfx.Play("event:/char/badeline/boss_bullet","end",1f);
                        // The state ends on the first firing frame at or past 150: frame 156 at
                        // rate 12, 153 at rate 9, and 150 at rates 6 and 3.
                        if(attackTimer>=150){
                            sprite.Play("shootyEnd");
                            attackTimer=0;
                            attackType=2;
                        }
                    }else{
                        if(attackTimer==1){
                            sprite.Play("shootyMain");
                        }
                    }
                }
                // Dash-count screen: at frame 10 it rolls dashNeed and plays the screen animation
                // matching that roll.
                if(attackType==2){
                    bool shotGunLine = false;
                    if(attackTimer==10){
                        if(shotGunLine==false){
                            dashNeed=rand.Next(4);
                            switch(dashNeed){
                                case 0:
                                    sprite.Play("screenAStart");
                                    break;
                                case 1:
                                    sprite.Play("screenBStart");
                                    break;
                                case 2:
                                    sprite.Play("screenCStart");
                                    break;
                                case 3:
                                    sprite.Play("screenDStart");
                                    break;
                            }
                            shotGunLine=true;
                        }        
                    }
                    // From frame 20 to 420 the hitbox grows to 44 high, raised 12, and "beam" is
                    // set on each frame the player's dash count differs from dashNeed.
                    if(attackTimer>=20){
                        Collider=new Hitbox(16f,44f,-8f,-12f);
                        if(player.Dashes!=dashNeed){
                            level.Session.SetFlag("beam",true);
                        }else{
                            level.Session.SetFlag("beam",false);
                        }
                        // The beam is cleared before switching to state 4, so it does not stay set
                        // into the next state.
                        if(attackTimer>=420){
                            level.Session.SetFlag("beam",false);
                            attackTimer=0;
                            attackType=4;
                            switch(dashNeed){
                                case 0:
                                    sprite.Play("screenAClose");
                                    break;
                                case 1:
                                    sprite.Play("screenBClose");
                                    break;
                                case 2:
                                    sprite.Play("screenCClose");
                                    break;
                                case 3:
                                    sprite.Play("screenDClose");
                                    break;
                            }
                        }  
                    }else{
                        Collider=new Hitbox(16f,32f,-8f,0);
                    }
                }
                // Invincible state: bursts every 20 frames, and once the top of Update clears
                // noHurt it sets the timer to -120 and returns to state 0, so the next jump comes
                // 240 frames later.
                if(attackType==3){
                    if(attackTimer%20==0){
                        level.Displacement.AddBurst(this.Position,0.4f,36f,60f,0.5f,null,null);
                        level.Displacement.AddBurst(this.Position,0.4f,56f,84f,0.5f,null,null);
                    }
                    if(noHurt==false){
                        attackTimer=-120;
                        attackType=0;
                    }
                    Collider=new Hitbox(16f,32f,-8f,0);
                    if(attackTimer==80){
                        sprite.Play("shootyLoop");
                    }
                    // Three-shot volleys at 0 and plus and minus 45 degrees fire at frames 80, 88,
                    // 96 and 104; the 104 volley resets the timer to -180, so the next group
                    // starts 260 frames later.
                    if(attackTimer>=80&&attackTimer%8==0&&player!=null){
                        shotDir=Calc.Angle(Calc.SafeNormalize(player.Center-(this.Center+new Vector2(16,-32))));
                        float degree1=Calc.Angle(Calc.SafeNormalize(Calc.Rotate(player.Center-(this.Center+new Vector2(16,-32)),Calc.ToRad(45))));
                        float degree2=Calc.Angle(Calc.SafeNormalize(Calc.Rotate(player.Center-(this.Center+new Vector2(16,-32)),Calc.ToRad(-45))));
                        Logger.Log(LogLevel.Warn,"CheeseHelper",$"Angle:{shotDir}");
                        Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,shotDir,$"{shotDir}",1));
                        Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,degree1,$"{degree1}",1));
                        Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,degree2,$"{degree2}",1));
                        chargeSfx.Play("event:/char/badeline/boss_bullet","end",1f);
                        if(attackTimer>=100){
                            sprite.Play("shootyEnd");
                            attackTimer=-180;
                        }
                    }else{
                        if(attackTimer==1){
                            sprite.Play("shootyMain");
                        }
                    }
                }
                if(attackType==4){
                    Collider=new Hitbox(16f,32f,-8f,0);
                    if(attackTimer==60){
                        sprite.Play("shootyLoop");
                    }
                    // One shot every 6 - phase frames from frame 60; 180 is a multiple of 6, 5 and
                    // 4, so every phase ends at frame 180 and returns to state 0 at -60, leaving
                    // 180 frames before the next jump.
                    if(attackTimer>=60&&attackTimer%(6-phase)==0&&player!=null){
                        shotDir=Calc.Angle(Calc.SafeNormalize(player.Center-(this.Center+new Vector2(16,-32))));
                        Logger.Log(LogLevel.Warn,"CheeseHelper",$"Angle:{shotDir}");
                        Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this,player.Position,shotDir,$"{shotDir}",1));
                        chargeSfx.Play("event:/char/badeline/boss_bullet","end",1f);
                        if(attackTimer>=180){
                            sprite.Play("shootyEnd");
                            attackTimer=-60;
                            attackType=0;
                        }
                    }else{
                        if(attackTimer==1){
                            sprite.Play("shootyMain");
                        }
                    }
                }
            }
            base.Update();
        }
        
        public override void Added(Scene scene){
            base.Added(scene);
        }
        public override void SceneBegin(Scene scene){
            base.SceneBegin(scene);
        }

        /// <summary>
        /// Damage is handled by Attack; invincibility also turns the dash into a rebound instead of
        /// a normal collision.
        /// </summary>
        private DashCollisionResults OnDashed(Player player,Vector2 direction){
            Attack(-direction);
            if(noHurt){
            return DashCollisionResults.Rebound;}
            return DashCollisionResults.NormalCollision;
        }

        /// <summary>
        /// Each call either costs one health point with a hit sound or, while invincible, plays a
        /// bounce sound and freezes the game for 0.1 seconds.
        /// </summary>
        public void Attack(Vector2 direction){
            if(!noHurt){
                health-=1;
                Logger.Log(LogLevel.Warn,"CheeseHelper",$"Health: {health}");
                Audio.Play("event:/game/06_reflection/crushblock_activate",this.Center);
            }else{
                Logger.Log(LogLevel.Warn,"CheeseHelper","Invincible!");
                Audio.Play("event:/game/general/crystalheart_bounce",this.Center);
                Celeste.Freeze(0.1f);
            }
        }

        public override void SceneEnd(Scene scene){
            base.SceneEnd(scene);
        }

        /// <summary>
        /// Vertical speed is scaled by 16 and horizontal speed by 20 per second of delta time.
        /// </summary>
        public void UpdateVelocity(){
            Level level = base.Scene as Level;
            if(base.MoveVCollideSolids(this.velocity.Y * Engine.DeltaTime * 16f, false, null)){
                // Landing effects need both a new contact and the grounded flag set by a jump; the
                // first landing shakes at 1 and starts the intro animation, later ones shake at
                // 0.3.
                if(collide==false&&grounded){
                    this.velocity.Y=0;
                    float shakeSmall=0.3f;
                    if(firstCol==false){
                        shakeSmall=1;
                    }
                    if(firstCol==false)
                        sprite.Play("introMain");
                    level.Shake(shakeSmall);
                    Audio.Play("event:/game/general/fallblock_impact",this.Center);
                    collide=true;
                    firstCol=true;
                    grounded=false;
                }
            }else{
                collide=false;
            }
            if(base.MoveHCollideSolids(this.velocity.X * Engine.DeltaTime * 20f, false, null)){
                this.velocity.X = 0f;
            }
            // Per frame, horizontal speed keeps 90 percent and gravity adds 0.6; while the speed's
            // length is 16 or more it is also scaled by 0.85, so a jump launched at (32, -24),
            // length 40, is damped within a few frames.
            this.velocity.X *=0.9f; 
            this.velocity.Y +=0.6f;
            if(velocity.Length()<=0){
                velocity=Vector2.Zero;
            }
            if(velocity.Length()>=16){
                velocity*=0.85f;
            }
        }

        public override void Render(){
            if(noHurt){
            sprite.Color=GetHue(Position);
            }else{
            sprite.Color=Color.White;}
            base.Render();
        }

        /// <summary>
        /// The hue cycles at 50 per second over a range of 280, one cycle per 5.6 seconds. Example:
        /// position length 100 at 2 seconds gives 200 / 280 = 0.714, YoYo turns it into 0.571, and
        /// the hue is 0.4 + 0.229 = 0.629, inside the 0.4 to 0.8 bounds.
        /// </summary>
        Color GetHue(Vector2 position){
            float range = 280f;
            float num3 = ((position.Length() + (base.Scene.TimeActive * 50f)) % range) / range;
            return Calc.HsvToColor(0.4f + (Calc.YoYo(num3) * 0.4f), 0.4f, 0.9f);
        }

        public override void Removed(Scene scene){
            base.Removed(scene);
        }

        private double ToRadians(double degrees){
            return degrees*(Math.PI/180);
        }
    }
}
