/*
 * Unity component that builds one island mesh when it starts and assigns it to both its MeshFilter
 * and MeshCollider. Start picks custom tiles when mapTiles is set, loading when
 * Global.savedGameToLoad is non-empty, and fresh generation otherwise. Fresh generation first
 * takes a new map id and creates the HexMap. Every path calls ClearVariables on the map once the
 * mesh is built.
 */
using UnityEngine;
using System;
using DalreLor.MyCiv;

namespace DalreLor.Shared.Hex {
	[RequireComponent (typeof (MeshFilter))]
	[RequireComponent (typeof (MeshCollider))]
	[RequireComponent (typeof (MeshRenderer))]
	
	public class HexIsland : MonoBehaviour {
		
		public MeshFilter _filter;
		private MeshCollider _collider;
		
		public HexMap hexMap;
		
		public float hexSize;
		
		public Vector2 offset;
		
		public HexPoint hexOffset;
		
		public HexWorld hexWorld;
		
		public uint seed;
		
		public uint islandSeed;
		
		public HexMapShapeEnum islandShape;
		
		public double islandFactor;
		
		public HexMapSizeEnum islandSize;

		public bool randiomBiome;

		public int id;

		public string[] mapTiles;
		
		void Start(){
			try {
				
				if(this.mapTiles != null) {
					GenerateCustomIsland();
				} else {
                    if(Global.savedGameToLoad != string.Empty) {
					    LoadIsland();
                    } else {
					    GenerateIsland();
                    }
				}
			}catch(Exception e){
				// Any failure is written to the log with its stack trace and is not rethrown.
				string message = "HexIsland - GenerateIsland : " + e.Message + "\r\n";
				message += e.StackTrace;
				Global.WriteLog(message);
			}
		}
		
		public void GenerateIsland(){

			// The shared counter is incremented under Global.lockObject so that concurrent islands
			// each get a distinct id.
			lock(Global.lockObject) {
				Global.currentMapId = Global.currentMapId + 1;
				this.id = Global.currentMapId;
			}

			Init();
			
			Mesh mesh = null;
			if(hexWorld.generateBeach){
				mesh = hexMap.GenerateMapWithBeach( this );
			}else{
				mesh = hexMap.GenerateMap( this );
			}
            hexMap.ClearVariables();
			_filter.sharedMesh = mesh;
			_collider.sharedMesh = mesh;

		}

		/// <summary>
		/// Uses the hexMap already assigned to this component instead of creating one, and takes no
		/// new id.
		/// </summary>
		private void LoadIsland(){
			_filter = GetComponent<MeshFilter>();
			_collider = GetComponent<MeshCollider>();
			hexMap.Generate();
			Mesh mesh = null;
			if(hexWorld.generateBeach){
				mesh = hexMap.GenerateMapWithBeach( this );
			}else{
				mesh = hexMap.GenerateMap( this );
			}
            hexMap.ClearVariables();
			_filter.sharedMesh = mesh;
			_collider.sharedMesh = mesh;
		}

        private void GenerateCustomIsland()
        {
            _filter = GetComponent<MeshFilter>();
			_collider = GetComponent<MeshCollider>();
            Mesh mesh = null;
            // Copies this component's seeds into the map before the custom build.
            this.hexMap._seed = this.seed;
            this.hexMap._islandSeed = this.islandSeed;
            mesh = hexMap.GenerateCustomMap( this, this.hexSize ); 
            
            hexMap.ClearVariables();
			_filter.sharedMesh = mesh;
			_collider.sharedMesh = mesh;
        }
		
		private void Init(){
			_filter = GetComponent<MeshFilter>();
			_collider = GetComponent<MeshCollider>();
			// Builds a new HexMap from the inspector fields; GenerateIsland calls this before
			// GenerateMap, which uses it.
			this.hexMap = new HexMap(hexSize, offset, hexOffset, hexWorld, seed, islandSeed, islandShape, islandFactor, islandSize, this, randiomBiome);
			this.hexMap.id = id;
			hexMap.Generate();
		}

	}
}
